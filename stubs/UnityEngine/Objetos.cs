// Sustituto de Unity: el árbol de objetos (Object, GameObject, Component, Transform, Behaviour, MonoBehaviour).
// Sigue las reglas de Unity de las que dependen los scripts: activeInHierarchy depende de los padres,
// GetComponentsInChildren recorre en orden de hermanos, Destroy surte efecto al final del frame y un objeto
// destruido se compara igual a null. El ciclo de vida y las corrutinas los corre Motor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string nombre = "";
        internal bool destruido;

        public virtual string name { get => nombre; set => nombre = value; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destruido;
        public static bool operator ==(Object a, Object b)
        {
            bool nulaA = !a, nulaB = !b;
            if (nulaA || nulaB) return nulaA && nulaB;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object obj ? this == obj : (o == null && !this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Motor.Clonar(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Motor.Clonar(original, parent);
        /// <summary>
        /// worldPositionStays is ignored, because this stub keeps no world transform.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Motor.Clonar(original, parent);
        /// <summary>
        /// Position and rotation are ignored, so the clone keeps the original's local values,
        /// whereas Unity places the clone at the given position and rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Motor.Clonar(original, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Motor.Clonar(original, parent);

        public static void Destroy(Object obj) => Motor.Destruir(obj, 0);
        public static void Destroy(Object obj, float t) => Motor.Destruir(obj, t);
        public static void DestroyImmediate(Object obj) => Motor.DestruirAhora(obj);

        public static T FindObjectOfType<T>() where T : Object => Motor.Buscar<T>(false).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Motor.Buscar<T>(false).ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Motor.Buscar<T>(includeInactive).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> componentes = new List<Component>();
        internal bool activoPropio = true;
        internal bool esPrefab;
        readonly Transform transformPropio;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every object gets a RectTransform, while in Unity a plain object gets a Transform
            // and only UI objects get a RectTransform.
            transformPropio = new RectTransform();
            transformPropio.go = this;
            componentes.Add(transformPropio);
            Motor.Registrar(this);
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => transformPropio;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => activoPropio;
        public bool activeInHierarchy => activoPropio && (transformPropio.parent == null || transformPropio.parent.gameObject.activeInHierarchy);
        /// <summary>En la escena (no en un prefab ni destruido).</summary>
        internal bool EnEscena => !destruido && !Raiz.esPrefab;
        internal GameObject Raiz { get { var t = transformPropio; while (t.parent != null) t = t.parent; return t.gameObject; } }

        public void SetActive(bool value)
        {
            if (activoPropio == value) return;
            activoPropio = value;
            Motor.Reconciliar(this);
        }

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type tipo)
        {
            var c = (Component)Activator.CreateInstance(tipo, true);
            c.go = this;
            Motor.IniciarSerializados(c);
            componentes.Add(c);
            Motor.Reconciliar(this);
            return c;
        }

        public T GetComponent<T>() => componentes.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type t) => componentes.FirstOrDefault(t.IsInstanceOfType);
        public T[] GetComponents<T>() => componentes.OfType<T>().ToArray();
        /// <summary>El objeto mismo se revisa siempre; los hijos inactivos solo con includeInactive (como en Unity).</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            componentes.OfType<T>().Concat(GetComponentsInChildren<T>(includeInactive)).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var lista = new List<T>();
            transformPropio.Recorrer(t => { if (includeInactive || t.gameObject.activeInHierarchy) lista.AddRange(t.gameObject.componentes.OfType<T>()); });
            return lista.ToArray();
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transformPropio; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    var c = t.gameObject.GetComponent<T>();
                    if (c != null) return c;
                }
            return default;
        }

        /// <summary>
        /// Only the plain name is compared, so a path such as "a/b" finds nothing, whereas Unity's
        /// GameObject.Find also accepts hierarchy paths.
        /// </summary>
        public static GameObject Find(string name) =>
            Motor.ObjetosEnOrden().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Motor.ObjetosEnOrden().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.CompareTag(t);

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type t) => go.GetComponent(t);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform padre;
        internal readonly List<Transform> hijos = new List<Transform>();
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        [SerializeField] Vector3 m_LocalEuler;

        public Transform parent { get => padre; set => SetParent(value, true); }
        public int childCount => hijos.Count;
        public Transform root { get { var t = this; while (t.padre != null) t = t.padre; return t; } }
        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        /// <summary>
        /// World position is the local position here, with no parent offsets added, unlike Unity.
        /// </summary>
        public Vector3 position { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalEuler; set => m_LocalEuler = value; }
        public Vector3 eulerAngles { get => m_LocalEuler; set => m_LocalEuler = value; }
        /// <summary>
        /// Rotation is kept apart from the Euler angles and is not copied by Instantiate, while in
        /// Unity both describe the same rotation.
        /// </summary>
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public void SetParent(Transform p) => SetParent(p, true);
        /// <summary>
        /// worldPositionStays is ignored: local values stay as they were, whereas Unity by default
        /// adjusts them to keep the world pose.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (padre == p) return;
            if (padre != null) padre.hijos.Remove(this);
            padre = p;
            if (p != null) p.hijos.Add(this);
            Motor.Reconciliar(gameObject);
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= hijos.Count) throw new UnityException("Transform child out of bounds");
            return hijos[index];
        }
        public int GetSiblingIndex() => padre == null ? 0 : padre.hijos.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (padre == null) return;
            padre.hijos.Remove(this);
            padre.hijos.Insert(Mathf.Clamp(index, 0, padre.hijos.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var parte in n.Split('/'))
            {
                t = t.hijos.FirstOrDefault(h => h.name == parte);
                if (t == null) return null;
            }
            return t;
        }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.padre) if (t == p) return true; return false; }
        public IEnumerator GetEnumerator() => hijos.ToList().GetEnumerator();

        /// <summary>Recorre este transform y sus descendientes en orden de hermanos (preorden).</summary>
        internal void Recorrer(Action<Transform> accion)
        {
            accion(this);
            foreach (var h in hijos.ToList()) h.Recorrer(accion);
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] Vector2 m_AnchoredPosition;
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        /// <summary>
        /// The rect is always centered on the pivot, as with Unity's default pivot of 0.5, 0.5, and
        /// pivot and anchors are not taken into account.
        /// </summary>
        public Rect rect => new Rect(-m_SizeDelta.x / 2, -m_SizeDelta.y / 2, m_SizeDelta.x, m_SizeDelta.y);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool despierto, habilitadoLlamado, iniciado;

        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; if (go != null) Motor.Reconciliar(go); }
        }
        public bool isActiveAndEnabled => m_Enabled && go != null && go.activeInHierarchy;

        /// <summary>Lo que en Unity hacen OnEnable / OnDisable de los componentes del motor.</summary>
        internal virtual void AlHabilitar() { }
        internal virtual void AlDeshabilitar() { }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Motor.IniciarCorrutina(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Motor.Metodo(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var rutina = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            return Motor.IniciarCorrutina(this, rutina, methodName);
        }
        public void StopCoroutine(string methodName) => Motor.DetenerCorrutinas(this, c => c.nombre == methodName);
        public void StopCoroutine(Coroutine routine) => Motor.DetenerCorrutinas(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => Motor.DetenerCorrutinas(this, c => c.raiz == routine);
        public void StopAllCoroutines() => Motor.DetenerCorrutinas(this, c => true);

        public void Invoke(string methodName, float time) => Motor.Programar(this, methodName, time);
        public void CancelInvoke() => Motor.CancelarProgramadas(this, null);
        public void CancelInvoke(string methodName) => Motor.CancelarProgramadas(this, methodName);
        public bool IsInvoking(string methodName) => Motor.EstaProgramada(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour dueño;
        internal string nombre;
        internal IEnumerator raiz;
        internal readonly Stack<IEnumerator> pila = new Stack<IEnumerator>();
        internal object espera;
        internal float esperaHasta;
        internal int frameEspera;
        internal bool terminada;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float segundos;
        public WaitForSeconds(float seconds) { segundos = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
        public virtual float progress => isDone ? 1 : 0;
    }
}
