// Sustituto de Unity: el motor que en Unity no se ve. Lleva el registro de los objetos de la escena, el ciclo de
// vida de los scripts (Awake, OnEnable, Start, Update, OnDisable, OnDestroy), las corrutinas, Invoke, Destroy al
// final del frame, Instantiate (clona la jerarquía y apunta las referencias internas del clon a sus propios
// objetos) y el bucle de frames que llama el anfitrión (ejemplo/ o las pruebas) en lugar del reproductor de Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Motor
    {
        /// <summary>Tiempo de juego que dura un frame.</summary>
        public static float DuracionFrame = 1f / 30f;

        static readonly List<GameObject> objetos = new List<GameObject>();
        static readonly List<Coroutine> corrutinas = new List<Coroutine>();
        static readonly List<(MonoBehaviour dueño, string metodo, float hora)> programadas = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float hora)> porDestruir = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> metodos = new Dictionary<(Type, string, int), MethodInfo>();
        static int suspendido;

        /// <summary>Construye una escena: lo que se crea dentro no corre su ciclo de vida hasta que termina la carga,
        /// como al abrir una escena de Unity (Awake y OnEnable de todos, Start en el primer frame).</summary>
        public static void CargarEscena(Action construir)
        {
            suspendido++;
            try { construir(); }
            finally { suspendido--; }
            foreach (var raiz in Raices().ToList()) Reconciliar(raiz);
        }

        /// <summary>Descarga la escena: destruye todos sus objetos y prefabs y olvida corrutinas e invocaciones.</summary>
        public static void DescargarEscena()
        {
            // Prefabs are destroyed too, unlike Unity, where prefab assets outlive a scene unload.
            foreach (var g in objetos.Where(g => g.transform.parent == null).ToList()) DestruirAhora(g);
            objetos.Clear(); corrutinas.Clear(); programadas.Clear(); porDestruir.Clear();
        }

        /// <summary>Un prefab: un objeto fuera de la escena cuyos scripts no corren; Instantiate lo copia a la escena.</summary>
        public static GameObject Prefab(string nombre)
        {
            var g = new GameObject(nombre);
            g.esPrefab = true;
            return g;
        }

        /// <summary>Corre un frame: la entrada del usuario (un toque), Start, Update, Invoke, corrutinas, fin de frame y Destroy.</summary>
        public static void EjecutarFrame(Action entrada = null)
        {
            // Game time grows by a fixed step per frame, not by the real time that passed as in
            // Unity, so Time.time after n frames is n times DuracionFrame (30 frames give one
            // second).
            Time.Avanzar(DuracionFrame);
            if (entrada != null)
            {
                try { entrada(); }
                catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
            }
            foreach (var b in Comportamientos().Where(b => b.habilitadoLlamado && !b.iniciado))
            {
                if (!b.habilitadoLlamado || b.iniciado) continue;
                b.iniciado = true;
                if (Llamar(b, "Start") is IEnumerator rutina) IniciarCorrutina((MonoBehaviour)b, rutina, "Start");
            }
            foreach (var b in Comportamientos().Where(b => b.iniciado))
                if (b.habilitadoLlamado) Llamar(b, "Update");
            foreach (var p in programadas.Where(p => p.hora <= Time.time).ToList())
            {
                programadas.Remove(p);
                if (p.dueño) Llamar(p.dueño, p.metodo);
            }
            foreach (var c in corrutinas.ToList())
                if (!c.terminada && !(c.espera is WaitForEndOfFrame) && Lista(c)) Avanzar(c);
            foreach (var c in corrutinas.ToList())
                if (!c.terminada && c.espera is WaitForEndOfFrame) Avanzar(c);
            corrutinas.RemoveAll(c => c.terminada);
            foreach (var d in porDestruir.Where(d => d.hora <= Time.time).ToList())
            {
                porDestruir.Remove(d);
                DestruirAhora(d.obj);
            }
        }

        /// <summary>Corre frames hasta que no quede ninguna petición web en curso (y un frame más para sus respuestas).</summary>
        public static void EjecutarMientrasHayaPeticiones(int maximoFrames = 10000)
        {
            EjecutarFrame();
            for (int i = 0; i < maximoFrames && PeticionesEnCurso > 0; i++)
            {
                EsperarRed();
                EjecutarFrame();
            }
        }

        /// <summary>Peticiones web que no han terminado.</summary>
        public static int PeticionesEnCurso => Networking.UnityWebRequest.enCurso.Count(p => !p.Terminada);

        /// <summary>Espera (sin avanzar el tiempo de juego) a que termine alguna petición web en curso.</summary>
        public static void EsperarRed(int milisegundos = 30000)
        {
            var tareas = Networking.UnityWebRequest.enCurso.Where(p => !p.Terminada).Select(p => p.tarea).ToArray();
            if (tareas.Length > 0) System.Threading.Tasks.Task.WaitAny(tareas, milisegundos);
            Networking.UnityWebRequest.enCurso.RemoveAll(p => p.Terminada);
        }

        internal static void Registrar(GameObject g) => objetos.Add(g);

        static IEnumerable<GameObject> Raices() => objetos.Where(g => g.transform.parent == null && !g.esPrefab && !g.destruido);

        /// <summary>Los objetos de la escena en orden de jerarquía.</summary>
        public static List<GameObject> ObjetosEnOrden()
        {
            var lista = new List<GameObject>();
            foreach (var r in Raices().ToList()) r.transform.Recorrer(t => lista.Add(t.gameObject));
            return lista;
        }

        static List<Behaviour> Comportamientos() =>
            ObjetosEnOrden().SelectMany(g => g.componentes.OfType<Behaviour>()).ToList();

        public static IEnumerable<T> Buscar<T>(bool inactivos) =>
            ObjetosEnOrden().Where(g => inactivos || g.activeInHierarchy).SelectMany(g => g.componentes.OfType<T>());

        /// <summary>Llama Awake / OnEnable / OnDisable de los componentes del objeto y sus hijos según su estado.</summary>
        internal static void Reconciliar(GameObject g)
        {
            if (suspendido > 0) return;
            g.transform.Recorrer(t =>
            {
                foreach (var b in t.gameObject.componentes.OfType<Behaviour>().ToList())
                {
                    if (b.destruido) continue;
                    if (!b.despierto && b.go.EnEscena && b.go.activeInHierarchy)
                    {
                        b.despierto = true;
                        Llamar(b, "Awake");
                    }
                    bool debe = b.despierto && b.go.EnEscena && b.go.activeInHierarchy && b.enabled && !b.destruido;
                    if (debe && !b.habilitadoLlamado)
                    {
                        b.habilitadoLlamado = true;
                        b.AlHabilitar();
                        Llamar(b, "OnEnable");
                    }
                    else if (!debe && b.habilitadoLlamado)
                    {
                        b.habilitadoLlamado = false;
                        b.AlDeshabilitar();
                        Llamar(b, "OnDisable");
                    }
                    if (b is MonoBehaviour mb && !b.go.activeInHierarchy) DetenerCorrutinas(mb, c => true);
                }
            });
        }

        internal static MethodInfo Metodo(Type tipo, string nombre, int parametros)
        {
            var clave = (tipo, nombre, parametros);
            if (metodos.TryGetValue(clave, out var m)) return m;
            for (var t = tipo; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == nombre && x.GetParameters().Length == parametros);
            return metodos[clave] = m;
        }

        static object Llamar(Behaviour b, string mensaje)
        {
            if (!(b is MonoBehaviour)) return null;
            var m = Metodo(b.GetType(), mensaje, 0);
            if (m == null) return null;
            try { return m.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // ---------- Corrutinas ----------

        internal static Coroutine IniciarCorrutina(MonoBehaviour dueño, IEnumerator rutina, string nombre)
        {
            if (rutina == null) return null;
            if (!dueño.go.activeInHierarchy || !dueño.go.EnEscena)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + dueño.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { dueño = dueño, nombre = nombre, raiz = rutina };
            c.pila.Push(rutina);
            corrutinas.Add(c);
            Avanzar(c);
            return c;
        }

        static bool Lista(Coroutine c)
        {
            switch (c.espera)
            {
                case WaitForSeconds _: return Time.time >= c.esperaHasta;
                case AsyncOperation op: return op.isDone;
                case Coroutine otra: return otra.terminada;
                default: return Time.frameCount > c.frameEspera;
            }
        }

        static void Avanzar(Coroutine c)
        {
            while (!c.terminada)
            {
                var e = c.pila.Peek();
                bool sigue;
                try { sigue = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.terminada = true; break; }
                if (c.terminada) break;
                if (!sigue)
                {
                    c.pila.Pop();
                    if (c.pila.Count == 0) c.terminada = true;
                    continue;
                }
                if (e.Current is IEnumerator anidada) { c.pila.Push(anidada); continue; }
                c.espera = e.Current;
                c.frameEspera = Time.frameCount;
                if (e.Current is WaitForSeconds w) c.esperaHasta = Time.time + w.segundos;
                break;
            }
        }

        internal static void DetenerCorrutinas(MonoBehaviour dueño, Func<Coroutine, bool> cuales)
        {
            foreach (var c in corrutinas.Where(c => c.dueño == (object)dueño && cuales(c))) c.terminada = true;
        }

        // ---------- Invoke ----------

        internal static void Programar(MonoBehaviour dueño, string metodo, float segundos) => programadas.Add((dueño, metodo, Time.time + segundos));
        internal static void CancelarProgramadas(MonoBehaviour dueño, string metodo) =>
            programadas.RemoveAll(p => p.dueño == (object)dueño && (metodo == null || p.metodo == metodo));
        internal static bool EstaProgramada(MonoBehaviour dueño, string metodo) =>
            programadas.Any(p => p.dueño == (object)dueño && p.metodo == metodo);

        // ---------- Destroy ----------

        internal static void Destruir(Object obj, float t)
        {
            if (!obj) return;
            porDestruir.Add((obj, Time.time + t));
        }

        internal static void DestruirAhora(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                var todos = new List<Transform>();
                g.transform.Recorrer(todos.Add);
                var comportamientos = todos.SelectMany(t => t.gameObject.componentes.OfType<Behaviour>()).ToList();
                foreach (var b in comportamientos.Where(b => b.habilitadoLlamado))
                {
                    b.habilitadoLlamado = false;
                    b.AlDeshabilitar();
                    Llamar(b, "OnDisable");
                }
                foreach (var b in comportamientos.Where(b => b.despierto)) Llamar(b, "OnDestroy");
                foreach (var mb in comportamientos.OfType<MonoBehaviour>())
                {
                    DetenerCorrutinas(mb, c => true);
                    CancelarProgramadas(mb, null);
                }
                if (g.transform.parent != null) g.transform.parent.hijos.Remove(g.transform);
                g.transform.padre = null;
                foreach (var t in todos)
                {
                    t.gameObject.destruido = true;
                    foreach (var c in t.gameObject.componentes) c.destruido = true;
                    objetos.Remove(t.gameObject);
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b)
                {
                    if (b.habilitadoLlamado) { b.habilitadoLlamado = false; b.AlDeshabilitar(); Llamar(b, "OnDisable"); }
                    if (b.despierto) Llamar(b, "OnDestroy");
                    if (b is MonoBehaviour mb) { DetenerCorrutinas(mb, x => true); CancelarProgramadas(mb, null); }
                }
                c.go.componentes.Remove(c);
                c.destruido = true;
            }
            else if (!(obj is Component)) obj.destruido = true;
        }

        // ---------- Instantiate y serialización ----------

        internal static Object Clonar(Object original, Transform padre)
        {
            var goOriginal = original as GameObject ?? (original as Component)?.gameObject;
            if (goOriginal == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var mapa = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            suspendido++;
            GameObject raiz;
            try
            {
                raiz = ClonarObjeto(goOriginal, padre, mapa);
                raiz.name = goOriginal.name + "(Clone)";
                Object Reubicar(Object o) => o != null && mapa.TryGetValue(o, out var n) ? n : o;
                foreach (var par in mapa.ToList())
                    if (par.Key is Component) CopiarCampos(par.Key, par.Value, Reubicar, 0);
            }
            finally { suspendido--; }
            Reconciliar(raiz);
            return mapa[original];
        }

        static GameObject ClonarObjeto(GameObject o, Transform padre, Dictionary<Object, Object> mapa)
        {
            var n = new GameObject(o.name) { tag = o.tag, layer = o.layer };
            n.activoPropio = o.activoPropio;
            mapa[o] = n;
            mapa[o.transform] = n.transform;
            if (padre != null) n.transform.SetParent(padre, false);
            foreach (var c in o.componentes.Skip(1))
            {
                var copia = (Component)Activator.CreateInstance(c.GetType(), true);
                copia.go = n;
                n.componentes.Add(copia);
                mapa[c] = copia;
            }
            foreach (var h in o.transform.hijos.ToList()) ClonarObjeto(h.gameObject, n.transform, mapa);
            return n;
        }

        static IEnumerable<FieldInfo> CamposSerializados(Type tipo)
        {
            for (var t = tipo; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType, true))
                        yield return f;
        }

        static bool Serializable(Type t, bool permiteColeccion)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return permiteColeccion && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return permiteColeccion && Serializable(t.GetGenericArguments()[0], false);
            if (t.Assembly == typeof(object).Assembly || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopiarCampos(object origen, object destino, Func<Object, Object> reubicar, int profundidad)
        {
            foreach (var f in CamposSerializados(origen.GetType()))
                f.SetValue(destino, CopiarValor(f.GetValue(origen), f.FieldType, reubicar, profundidad));
        }

        static object CopiarValor(object v, Type tipo, Func<Object, Object> reubicar, int profundidad)
        {
            if (v == null) return ValorPorDefecto(tipo, profundidad);
            if (v is Object o) return reubicar(o);
            if (tipo.IsValueType || tipo == typeof(string)) return v;
            if (tipo.IsArray)
            {
                var a = (Array)v;
                var copia = Array.CreateInstance(tipo.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copia.SetValue(CopiarValor(a.GetValue(i), tipo.GetElementType(), reubicar, profundidad), i);
                return copia;
            }
            if (v is IList lista)
            {
                var copia = (IList)Activator.CreateInstance(tipo);
                var elemento = tipo.GetGenericArguments()[0];
                foreach (var x in lista) copia.Add(CopiarValor(x, elemento, reubicar, profundidad));
                return copia;
            }
            // Deeper nesting ends as null here after seven levels, while Unity's serializer stops
            // at ten.
            if (profundidad > 7) return null;
            var nuevo = Activator.CreateInstance(tipo, true);
            CopiarCampos(v, nuevo, reubicar, profundidad + 1);
            return nuevo;
        }

        /// <summary>El valor que Unity da a un campo serializado vacío: "" a una cadena, arreglos y listas vacíos,
        /// una instancia nueva a una clase [Serializable].</summary>
        static object ValorPorDefecto(Type tipo, int profundidad)
        {
            if (tipo == typeof(string)) return "";
            if (tipo.IsArray) return Array.CreateInstance(tipo.GetElementType(), 0);
            if (typeof(Object).IsAssignableFrom(tipo) || tipo.IsValueType || profundidad > 7) return null;
            var nuevo = Activator.CreateInstance(tipo, true);
            if (!(nuevo is IList)) IniciarCampos(nuevo, profundidad + 1);
            return nuevo;
        }

        static void IniciarCampos(object o, int profundidad)
        {
            foreach (var f in CamposSerializados(o.GetType()))
                if (f.GetValue(o) == null && !f.FieldType.IsValueType) f.SetValue(o, ValorPorDefecto(f.FieldType, profundidad));
        }

        /// <summary>Un componente recién agregado queda como lo deja el serializador de Unity.</summary>
        internal static void IniciarSerializados(Component c) => IniciarCampos(c, 0);
    }
}
