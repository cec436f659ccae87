// La parte del anfitrión que en Unity guarda el archivo de escena: arma en código los objetos de una escena, sus
// scripts con los campos del inspector llenos (cada objeto se llama como el campo que llena), los prefabs, y cada
// ConsultasAPI con su dirección, sus cabeceras, sus elementos y sus eventos conectados al manejador que lee su
// respuesta. Las escenas cliente e instalador la extienden.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Ejemplo
{
    public abstract class Escena
    {
        public readonly string Api;
        public Transform Canvas, General, Consultas, Scripts;
        public View Vista;
        public ViewsManager Emergentes;

        /// <summary>Dónde va el objeto de cada campo (por su nombre); los que no están van a General.</summary>
        protected readonly Dictionary<string, Transform> Lugares = new Dictionary<string, Transform>();
        /// <summary>Cuántos elementos tiene cada arreglo del inspector (por el nombre del campo).</summary>
        protected readonly Dictionary<string, int> Tamanios = new Dictionary<string, int>();
        /// <summary>Campos que el código llena al correr y que la escena deja vacíos.</summary>
        protected readonly HashSet<string> Omitir = new HashSet<string>();
        /// <summary>Campos cuyo padre el código muestra u oculta: van dentro de un marco propio.</summary>
        protected readonly HashSet<string> Enmarcar = new HashSet<string>();
        /// <summary>
        /// Objects registered by field name for the scene only: GameObjects from Contenedor or
        /// objects made by Crear.
        /// </summary>
        readonly Dictionary<string, Object> creados = new Dictionary<string, Object>();

        /// <summary>Scripts que van uno por campo (no se comparten con el de la escena).</summary>
        static readonly Type[] PorCampo = { typeof(ConsultasAPI), typeof(Calendario), typeof(ScrollController), typeof(GalleryController), typeof(ScriptFotosNativo) };

        /// <summary>
        /// Trailing slashes are trimmed so the base plus a route starting with / joins with a
        /// single slash: base ".../v1/" and "/login" give ".../v1/login".
        /// </summary>
        protected Escena(string api) { Api = api.TrimEnd('/'); }

        public void Armar() => Motor.CargarEscena(Construir);
        protected abstract void Construir();

        // ---------- Esqueleto ----------

        /// <summary>El lienzo con las pantallas de View, los pop ups de ViewsManager (cada uno con su botón de cerrar) y la
        /// pantalla de bloqueo.</summary>
        protected void Esqueleto(int pantallas, int popups, Dictionary<int, string> mensajes)
        {
            Canvas = Nuevo("Canvas", null).transform;
            var vistas = Nuevo("Pantallas", Canvas);
            Vista = vistas.AddComponent<View>();
            Vista.childrenViews = Enumerable.Range(0, pantallas).Select(i => Nuevo("Pantalla" + i, vistas.transform)).ToArray();
            Vista.BotonAtras = Nuevo("BotonAtras", Canvas).AddComponent<Button>();
            // The back button starts hidden and calls View.goBack when tapped.
            Vista.BotonAtras.gameObject.SetActive(false);
            Vista.BotonAtras.onClick.AgregarPersistente(Vista, "goBack");
            var emergentes = Nuevo("PopUps", Canvas);
            Emergentes = emergentes.AddComponent<ViewsManager>();
            Emergentes.PopUps = Enumerable.Range(0, popups).Select(i => Nuevo("PopUp" + i, emergentes.transform)).ToArray();
            foreach (var p in Emergentes.PopUps)
            {
                p.SetActive(false);
                Boton("BotonCerrarPopUp", p.transform, "Cerrar").onClick.AgregarPersistente(Emergentes, "hidePopUp");
            }
            // Keys are pop up indexes; each adds a Mensaje text inside that pop up, so a key of
            // popups or more throws.
            foreach (var m in mensajes) Texto("Mensaje", Emergentes.PopUps[m.Key].transform, m.Value);
            Vista.PantallaBloqueo = Nuevo("PantallaBloqueo", Canvas);
            Vista.TextoBloqueo = Texto("TextoBloqueo", Vista.PantallaBloqueo.transform, "");
            Vista.PantallaBloqueo.SetActive(false);
            General = Nuevo("General", Canvas).transform;
            // Consultas and Scripts hang at the root, outside the Canvas, so Ver never lists them.
            // General is inside the Canvas and Ver skips it by name.
            Consultas = Nuevo("Consultas", null).transform;
            Scripts = Nuevo("Scripts", null).transform;
        }

        protected Transform Pantalla(int i) => Vista.childrenViews[i].transform;
        protected Transform PopUp(int i) => Emergentes.PopUps[i].transform;

        /// <summary>Un objeto que llena el campo de ese nombre y contiene a otros.</summary>
        protected Transform Contenedor(string campo, Transform padre)
        {
            var g = Nuevo(campo, padre);
            // Registering under the field name makes Crear reuse this object, or a component on
            // it, for every field with that name.
            creados[campo] = g;
            return g.transform;
        }

        /// <summary>Pone los objetos de esos campos en ese lugar.</summary>
        protected void Ubicar(Transform lugar, params string[] campos)
        {
            foreach (var c in campos) Lugares[c] = lugar;
        }

        /// <summary>Un prefab (fuera de la escena; Instantiate lo copia): los componentes dados y el script en la raíz, y el
        /// inspector del script lleno con hijos nombrados como sus campos (o con el componente de la raíz de ese tipo).</summary>
        protected T Prefab<T>(string nombre, params Type[] enLaRaiz) where T : Component
        {
            var g = Motor.Prefab(nombre);
            foreach (var t in enLaRaiz) g.AddComponent(t);
            // A component of type T added for the root is reused. Llenar then fills the script
            // with children of the prefab, which are never registered for reuse.
            var c = g.GetComponent<T>() ?? g.AddComponent<T>();
            if (c is MonoBehaviour script) Llenar(script, g.transform);
            return c;
        }

        /// <summary>Un renglón de las listas de instalaciones (etiqueta "Instancias"): su botón abre el detalle; el segundo
        /// Image es el ícono de pendiente.</summary>
        protected GameObject RenglonDeInstalacion(string nombre)
        {
            // The root Image is added before the Icono child, so Icono's Image is the second one
            // in hierarchy order.
            var renglon = Prefab<InstanciasInstalaciones>(nombre, typeof(LayoutElement), typeof(Image), typeof(Button));
            renglon.gameObject.tag = "Instancias";
            Texto("Texto", renglon.transform, "");
            Nuevo("Icono", renglon.transform).AddComponent<Image>();
            Conectar(renglon.GetComponent<Button>().onClick, renglon, "LlamarFuncionPrincipal");
            return renglon.gameObject;
        }

        /// <summary>Un prefab de texto de los productos y documentos de una instalación: etiqueta "Labels", con la que el código
        /// borra los de la anterior en los pop ups de la agenda.</summary>
        protected GameObject Etiqueta(string nombre)
        {
            var etiqueta = Prefab<Text>(nombre).gameObject;
            etiqueta.tag = "Labels";
            return etiqueta;
        }

        /// <summary>Agrega un script de la escena en su propio objeto.</summary>
        protected T Script<T>() where T : MonoBehaviour => Nuevo(typeof(T).Name, Scripts).AddComponent<T>();

        // ---------- Fábricas de objetos de UI (como el menú GameObject > UI de Unity) ----------

        public static GameObject Nuevo(string nombre, Transform padre)
        {
            var g = new GameObject(nombre);
            if (padre != null) g.transform.SetParent(padre, false);
            return g;
        }

        public static Text Texto(string nombre, Transform padre, string texto)
        {
            var t = Nuevo(nombre, padre).AddComponent<Text>();
            t.text = texto;
            return t;
        }

        public static InputField Entrada(string nombre, Transform padre)
        {
            var g = Nuevo(nombre, padre);
            g.AddComponent<Image>();
            var e = g.AddComponent<InputField>();
            e.placeholder = Nuevo("Placeholder", g.transform).AddComponent<Text>();
            e.textComponent = Nuevo("Text", g.transform).AddComponent<Text>();
            return e;
        }

        public static Button Boton(string nombre, Transform padre, string etiqueta = null)
        {
            var g = Nuevo(nombre, padre);
            g.AddComponent<Image>();
            var b = g.AddComponent<Button>();
            if (etiqueta != null) Texto("Text", g.transform, etiqueta);
            return b;
        }

        public static Toggle Interruptor(string nombre, Transform padre, bool encendido = false)
        {
            var g = Nuevo(nombre, padre);
            var t = g.AddComponent<Toggle>();
            Nuevo("Checkmark", Nuevo("Background", g.transform).transform).AddComponent<Image>();
            t.isOn = encendido;
            return t;
        }

        public static Dropdown Lista(string nombre, Transform padre)
        {
            var g = Nuevo(nombre, padre);
            g.AddComponent<Image>();
            var d = g.AddComponent<Dropdown>();
            d.captionText = Nuevo("Label", g.transform).AddComponent<Text>();
            return d;
        }

        public static ScrollRect Desplazable(string nombre, Transform padre)
        {
            var s = Nuevo(nombre, padre).AddComponent<ScrollRect>();
            s.content = (RectTransform)Nuevo("Content", Nuevo("Viewport", s.transform).transform).transform;
            return s;
        }

        /// <summary>Una imagen en blanco del tamaño dado: el arte que falta.</summary>
        public static Texture2D Blanca(string nombre, int ancho = 4, int alto = 4) => new Texture2D(ancho, alto) { name = nombre };

        // ---------- Llenado de los campos del inspector ----------

        static IEnumerable<FieldInfo> Campos(Type tipo)
        {
            var lista = new List<FieldInfo>();
            // Fields are gathered type by type because GetFields does not return private fields of
            // base types. Public or [SerializeField] fields are kept, and inserting at 0 puts base
            // fields before derived ones.
            for (var t = tipo; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                lista.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), true)));
            return lista;
        }

        /// <summary>Llena los campos vacíos del inspector de un script de la escena con objetos nombrados como el campo.</summary>
        protected void Llenar(MonoBehaviour script) => Llenar(script, null);

        void Llenar(MonoBehaviour script, Transform propio)
        {
            foreach (var f in Campos(script.GetType()))
            {
                // A bare field name in Omitir skips that field in every script; Type.Field skips
                // it in that type only.
                if (Omitir.Contains(f.Name) || Omitir.Contains(script.GetType().Name + "." + f.Name)) continue;
                var tipo = f.FieldType;
                // Unity crea al cargar la escena los eventos del inspector que el script no inicializa
                if (typeof(UnityEventBase).IsAssignableFrom(tipo) && f.GetValue(script) == null) f.SetValue(script, Activator.CreateInstance(tipo));
                if (typeof(Object).IsAssignableFrom(tipo))
                {
                    // An already set reference is kept; the check uses Unity's object truthiness.
                    if ((Object)f.GetValue(script)) continue;
                    var o = Crear(f.Name, tipo, propio);
                    // Crear can give null (no shared instance yet, a texture left out, a
                    // non-component type), and the field is then left untouched.
                    if (o != null) f.SetValue(script, o);
                }
                else if (tipo.IsArray && typeof(Object).IsAssignableFrom(tipo.GetElementType()))
                {
                    // The array is built only when it is empty and Tamanios gives its size.
                    // Elements are named field plus index: Fotos with size 3 makes Fotos0, Fotos1
                    // and Fotos2. In a prefab they go under a new child named like the field.
                    if (((Array)f.GetValue(script)).Length > 0 || !Tamanios.TryGetValue(f.Name, out int n)) continue;
                    var grupo = propio != null ? Nuevo(f.Name, propio).transform : Lugar(f.Name);
                    var arreglo = Array.CreateInstance(tipo.GetElementType(), n);
                    for (int i = 0; i < n; i++) arreglo.SetValue(Fabricar(f.Name + i, tipo.GetElementType(), grupo), i);
                    f.SetValue(script, arreglo);
                }
            }
        }

        Transform Lugar(string campo)
        {
            var lugar = Lugares.TryGetValue(campo, out var l) ? l : General;
            // Every call for a field in Enmarcar makes a new Marco object. Crear registers what it
            // builds, so one field normally gets one frame.
            return Enmarcar.Contains(campo) ? Nuevo("Marco" + campo, lugar).transform : lugar;
        }

        Object Crear(string campo, Type tipo, Transform propio)
        {
            // In the scene, fields with the same name share one object: a later field reuses it,
            // or takes a component of the wanted type from it. Inside a prefab every field gets
            // its own child instead.
            if (propio == null && creados.TryGetValue(campo, out var ya))
            {
                var existente = ya is GameObject g ? (tipo == typeof(GameObject) ? g : (Object)g.GetComponent(tipo)) : ya is Component c ? c.GetComponent(tipo) : null;
                if (existente) return existente;
            }
            // Scripts from the game's assembly that are not in PorCampo are shared: the field gets
            // the first instance in the scene, inactive included. It stays empty if none exists
            // yet, so Script<T>() must run before Llenar of a script that refers to that type.
            if (typeof(MonoBehaviour).IsAssignableFrom(tipo) && !PorCampo.Contains(tipo) && tipo.Assembly == typeof(ScriptRegistro).Assembly)
                return Motor.Buscar<MonoBehaviour>(true).FirstOrDefault(tipo.IsInstanceOfType);
            if (tipo == typeof(View)) return Vista;
            if (tipo == typeof(ViewsManager)) return Emergentes;
            // Only textures whose field name contains Default or Placeholder get a blank image;
            // other texture fields stay empty.
            if (tipo == typeof(Texture2D) || tipo == typeof(Texture))
                return campo.Contains("Default") || campo.Contains("Placeholder") ? Blanca(campo) : null;
            if (tipo == typeof(Sprite)) return Sprite.Create(Blanca(campo), new Rect(0, 0, 4, 4), Vector2.zero);
            // Inside a prefab, a component of that type already on the root fills the field.
            // Transform is left out because every object has one.
            if (propio != null && tipo != typeof(Transform) && typeof(Component).IsAssignableFrom(tipo) && propio.GetComponent(tipo) is Component enLaRaiz) return enLaRaiz;
            var padre = propio ?? (tipo == typeof(ConsultasAPI) ? Consultas : Lugar(campo));
            var nuevo = Fabricar(campo, tipo, padre);
            if (propio == null && nuevo != null) creados[campo] = nuevo;
            return nuevo;
        }

        /// <summary>Un objeto con el componente del tipo pedido y las partes que lleva en Unity.</summary>
        protected Object Fabricar(string nombre, Type tipo, Transform padre)
        {
            if (tipo == typeof(GameObject)) return Nuevo(nombre, padre);
            if (tipo == typeof(Transform) || tipo == typeof(RectTransform)) return Nuevo(nombre, padre).transform;
            if (tipo == typeof(InputField)) return Entrada(nombre, padre);
            if (tipo == typeof(Button)) return Boton(nombre, padre);
            if (tipo == typeof(Toggle)) return Interruptor(nombre, padre);
            if (tipo == typeof(Dropdown)) return Lista(nombre, padre);
            if (tipo == typeof(ScrollRect)) return Desplazable(nombre, padre);
            if (tipo == typeof(Text)) return Texto(nombre, padre, "");
            // Types that are not components, other than GameObject, give null, and the field stays
            // empty.
            if (!typeof(Component).IsAssignableFrom(tipo)) return null;
            var c = Nuevo(nombre, padre).AddComponent(tipo);
            // Preparar runs before Llenar so the fields it sets are no longer empty and Llenar
            // skips them. ConsultasAPI is not filled; its address and headers come from Consulta
            // or ConsultaDeLaEscena.
            if (c is MonoBehaviour script && PorCampo.Contains(tipo))
            {
                Preparar(script);
                if (!(c is ConsultasAPI)) Llenar(script, c.transform);
            }
            return c;
        }

        /// <summary>Lo que necesita un script que va uno por campo antes de llenar su inspector.</summary>
        protected virtual void Preparar(MonoBehaviour script)
        {
            switch (script)
            {
                case Calendario cal:
                    cal.Contenedor = (RectTransform)Nuevo("Contenedor", cal.transform).transform;
                    cal.BotonAtras = Boton("BotonMesAnterior", cal.transform, "<"); // BotonAtras es el de View
                    // 42 days are six rows of seven.
                    for (int i = 0; i < 42; i++)
                    {
                        var dia = Nuevo("Dia" + i, cal.Contenedor);
                        dia.AddComponent<Button>();
                        dia.AddComponent<Text>();
                        Nuevo("Marca", dia.transform).AddComponent<Image>().gameObject.SetActive(false);
                    }
                    break;
                case GalleryController galeria:
                    // Cinco fotos (cada una en su marco, con su imagen de "cargando"), sus círculos y sus textos de avance
                    galeria.ImagenesRaw = new RawImage[5];
                    galeria.CirculosReferencia = new Image[5];
                    galeria.imagenesCargando = new Text[5];
                    for (int i = 0; i < 5; i++)
                    {
                        galeria.ImagenesRaw[i] = Nuevo("ImagenRaw" + i, Nuevo("Foto" + i, galeria.transform).transform).AddComponent<RawImage>();
                        Nuevo("Cargando", galeria.ImagenesRaw[i].transform).AddComponent<Image>();
                        galeria.CirculosReferencia[i] = Nuevo("Circulo" + i, galeria.transform).AddComponent<Image>();
                        // The progress text hangs from Foto i, beside the RawImage rather than
                        // under it.
                        galeria.imagenesCargando[i] = Texto("Avance" + i, galeria.ImagenesRaw[i].transform.parent, "");
                    }
                    break;
                case ScrollController sc:
                    sc.EsteScroll = Desplazable("Scroll", sc.transform);
                    // The object is named after its field. A name containing "hora" gets 24
                    // entries 00 to 23, and any other gets 60 entries 00 to 59, between two
                    // Espacio objects.
                    int cuantos = sc.name.ToLower().Contains("hora") ? 24 : 60;
                    Nuevo("Espacio", sc.EsteScroll.content);
                    for (int i = 0; i < cuantos; i++) Texto(i.ToString("00"), sc.EsteScroll.content, i.ToString("00"));
                    Nuevo("Espacio", sc.EsteScroll.content);
                    break;
            }
        }

        // ---------- Consultas ----------

        /// <summary>Busca el objeto de la escena con ese nombre (el que llena ese campo).</summary>
        protected T Objeto<T>(string nombre) where T : Component =>
            creados.TryGetValue(nombre, out var o) ? (o as T ?? (o is GameObject g ? g.GetComponent<T>() : ((Component)o).GetComponent<T>()))
            : Motor.Buscar<T>(true).First(c => c.name == nombre);

        protected T Componente<T>() where T : Component => Motor.Buscar<T>(true).First();

        /// <summary>Da a la consulta su dirección (base de la API + ruta) y los nombres y valores iniciales de sus cabeceras.</summary>
        protected ConsultasAPI Consulta(string campo, string ruta, params string[] cabeceras) => Dirigir(Objeto<ConsultasAPI>(campo), ruta, cabeceras);

        /// <summary>Una consulta de la escena que ningún campo del inspector nombra (la recibe un manejador como argumento).</summary>
        protected ConsultasAPI ConsultaDeLaEscena(string nombre, string ruta, params string[] cabeceras) =>
            Dirigir((ConsultasAPI)Fabricar(nombre, typeof(ConsultasAPI), Consultas), ruta, cabeceras);

        ConsultasAPI Dirigir(ConsultasAPI c, string ruta, string[] cabeceras)
        {
            c.DireccionAPI = Api + ruta;
            foreach (var cab in cabeceras)
            {
                // A header is Name=value; one without = gets an empty value.
                var partes = cab.Split('=');
                c.AgregarCabecera(partes[0], partes.Length > 1 ? partes[1] : "");
            }
            return c;
        }

        /// <summary>
        /// Each helper sets the comparison kind that matches the member holding its value.
        /// </summary>
        protected static ListaElementos Cadena(string campo, string valor = "") =>
            new ListaElementos { NombreCampo = campo, TiposComparacion = ListaElementos.FormasComparacion.String, Cadena = valor };
        protected static ListaElementos Entero(string campo, int valor = 0) =>
            new ListaElementos { NombreCampo = campo, TiposComparacion = ListaElementos.FormasComparacion.Int, Entero = valor };
        protected static ListaElementos DeEntrada(string campo, InputField entrada) =>
            new ListaElementos { NombreCampo = campo, TiposComparacion = ListaElementos.FormasComparacion.InputField, CadenaEntrada = entrada };
        protected static ListaElementos DeTexto(string campo, Text texto) =>
            new ListaElementos { NombreCampo = campo, TiposComparacion = ListaElementos.FormasComparacion.TextField, TextoFijo = texto };
        protected static ListaElementos DeInterruptor(string campo, Toggle interruptor) =>
            new ListaElementos { NombreCampo = campo, TiposComparacion = ListaElementos.FormasComparacion.Toggle, Togleador = interruptor };

        /// <summary>Los botones de un calendario: atrás y adelante cambian de mes (y con consultarMes vuelven a marcar su agenda);
        /// cada día se marca y, con metodoDia, llama también a ese método del objetivo con su índice.</summary>
        protected void ConectarCalendario(Calendario cal, string consultarMes = null, Component objetivo = null, string metodoDia = null)
        {
            var adelante = Boton("BotonAdelante", cal.transform, ">");
            Conectar(cal.BotonAtras.onClick, cal, "MoverFechas", false);
            Conectar(adelante.onClick, cal, "MoverFechas", true);
            if (consultarMes != null)
                foreach (var mover in new[] { cal.BotonAtras, adelante }) Conectar(mover.onClick, cal, consultarMes);
            // Inactive days are included. Under Contenedor only the days carry a Button, so index
            // i is Dia i in creation order, and ColocarAroEnDia runs before metodoDia.
            var dias = cal.Contenedor.GetComponentsInChildren<Button>(true);
            for (int i = 0; i < dias.Length; i++)
            {
                Conectar(dias[i].onClick, cal, "ColocarAroEnDia", i);
                if (metodoDia != null) Conectar(dias[i].onClick, objetivo, metodoDia, i);
            }
        }

        /// <summary>Los toggles del menú en un grupo que deja apagarlos todos, el primero encendido: elegir uno vuelve a habilitar los
        /// demás y los controles dados, que el código bloquea al abrir su pantalla; los botones que dejan su pantalla (salir) habilitan
        /// los controles dados y los toggles, y apagan todos estos (también el de una pantalla inactiva, que el grupo no ve).</summary>
        protected static void GrupoDelMenu(Selectable[] habilitar, Button[] salir, params Toggle[] toggles)
        {
            // The group goes on the first toggle's parent, so at least one toggle is required.
            var grupo = toggles[0].transform.parent.gameObject.AddComponent<ToggleGroup>();
            grupo.allowSwitchOff = true;
            // Turned on without notifying, so the start fires no onValueChanged and does not
            // enable the controls the code locks.
            toggles[0].SetIsOnWithoutNotify(true);
            foreach (var boton in salir)
                foreach (var control in habilitar) Conectar(boton.onClick, control, "set_interactable", true);
            foreach (var t in toggles)
            {
                t.group = grupo;
                // onValueChanged fires on both switching on and off, so any change re-enables the
                // other toggles and the given controls.
                foreach (var otro in toggles.Where(o => o != t).Concat(habilitar)) Conectar(t.onValueChanged, otro, "set_interactable", true);
                foreach (var boton in salir)
                {
                    Conectar(boton.onClick, t, "set_interactable", true);
                    Conectar(boton.onClick, t, "set_isOn", false);
                }
            }
        }

        /// <summary>Conecta un evento a un método público de un componente, como en el inspector.</summary>
        protected static void Conectar(UnityEventBase evento, Component objetivo, string metodo, object argumento = null) =>
            evento.AgregarPersistente(objetivo, metodo, argumento);

        /// <summary>Conecta un evento a un método que recibe el valor del propio evento.</summary>
        protected static void ConectarDinamico(UnityEventBase evento, Component objetivo, string metodo) =>
            evento.AgregarPersistente(objetivo, metodo, null, true);

        /// <summary>Conecta un evento a GameObject.SetActive del objeto.</summary>
        protected static void ConectarActivar(UnityEventBase evento, GameObject objeto, bool activo) =>
            evento.AgregarPersistente(objeto, "SetActive", activo);
    }
}
