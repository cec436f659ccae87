// El papel de Unity en el teléfono: carga la escena, corre los frames y convierte lo que el usuario escribe en
// toques: escribir (en un InputField, Dropdown o Toggle), tocar (el manejador público que un botón conectado
// llamaría), ver (lo que muestra la pantalla) y esperar (tiempo de juego).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Ejemplo
{
    public class Anfitrion
    {
        public readonly Escena Escena;

        public Anfitrion(Escena escena)
        {
            Escena = escena;
        }

        /// <summary>Abre la app: ajusta su carpeta de datos, arma la escena y corre su primer segundo (lo que tarda en
        /// abrir antes de que el usuario toque algo, p. ej. la prueba de la cámara de ScannerQR).</summary>
        public static Anfitrion Abrir(string app, string api, string carpetaDatos)
        {
            // The old scene is unloaded and the data folder set before Armar, so the new scene's
            // scripts see the new path.
            Motor.DescargarEscena();
            Application.persistentDataPath = carpetaDatos;
            Escena escena = app switch
            {
                "cliente" => new EscenaCliente(api),
                "instalador" => new EscenaInstalador(api),
                _ => throw new ArgumentException("App desconocida: " + app + " (cliente o instalador)"),
            };
            escena.Armar();
            var anfitrion = new Anfitrion(escena);
            anfitrion.Correr(null);
            anfitrion.Esperar(1);
            return anfitrion;
        }

        /// <summary>Corre un frame con la entrada y luego frames hasta que no quede petición web en curso, ni la pida
        /// en los dos frames siguientes una corrutina que sigue con otra (p. ej. una descarga tras otra).</summary>
        void Correr(Action entrada)
        {
            Motor.EjecutarFrame(entrada);
            // Stops only after two frames in a row start with no request in flight. Any request
            // resets the count, so a coroutine that starts its next request a frame after the last
            // one finishes is still waited for.
            for (int quietos = 0; quietos < 2; quietos++)
            {
                while (Motor.PeticionesEnCurso > 0)
                {
                    quietos = 0;
                    Motor.EsperarRed();
                    Motor.EjecutarFrame();
                }
                Motor.EjecutarFrame();
            }
        }

        /// <summary>Ejecuta una línea de comando; devuelve lo que muestra (para ver), el aviso de un toque al que el control no
        /// responde, o null.</summary>
        public string Ejecutar(string linea)
        {
            var partes = Partir(linea);
            if (partes.Count == 0) return null;
            switch (partes[0])
            {
                case "escribir":
                    if (partes.Count < 2) throw new ArgumentException("uso: escribir <objeto> <texto>");
                    // Unquoted words after the object are rejoined with single spaces. With no
                    // text at all, the field is set empty.
                    Correr(Escribir(partes[1], string.Join(" ", partes.Skip(2))));
                    return null;
                case "tocar":
                    if (partes.Count < 2) throw new ArgumentException("uso: tocar <Componente>.<Metodo> [argumentos]");
                    // Un botón o toggle que no es interactuable o no está activo no responde al toque
                    if (!partes[1].Contains('.') && Buscar(partes[1]).GetComponent<Selectable>() is Selectable control && !control.IsInteractable())
                        return partes[1] + " no responde: está inactivo\n";
                    Correr(Tocar(partes[1], partes.Skip(2).ToList()));
                    return null;
                case "ver":
                    return Ver();
                case "esperar":
                    if (partes.Count < 2) throw new ArgumentException("uso: esperar <segundos>");
                    Esperar(float.Parse(partes[1], CultureInfo.InvariantCulture));
                    return null;
                default:
                    throw new ArgumentException("Comando desconocido: " + partes[0] + " (escribir, tocar, ver, esperar)");
            }
        }

        static List<string> Partir(string linea)
        {
            var partes = new List<string>();
            var actual = new StringBuilder();
            bool comillas = false, hay = false;
            foreach (char c in linea.Trim())
            {
                // A quote switches quoted mode and marks the token as present. So "" yields an
                // empty argument, and spaces inside quotes stay: escribir Campo "a  b" gives three
                // parts, the last being a  b.
                if (c == '"') { comillas = !comillas; hay = true; continue; }
                if (char.IsWhiteSpace(c) && !comillas)
                {
                    if (hay) partes.Add(actual.ToString());
                    actual.Clear(); hay = false;
                    continue;
                }
                actual.Append(c); hay = true;
            }
            if (hay) partes.Add(actual.ToString());
            return partes;
        }

        /// <summary>Corre frames durante ese tiempo de juego (esperando la red sin que avance el tiempo).</summary>
        public void Esperar(float segundos)
        {
            // Only game time counts: pending requests are awaited before a frame without advancing
            // it. Correr then settles whatever the last frame started, so zero or negative seconds
            // run just that.
            float fin = Time.time + segundos;
            while (Time.time < fin)
            {
                if (Motor.PeticionesEnCurso > 0) Motor.EsperarRed();
                Motor.EjecutarFrame();
            }
            Correr(null);
        }

        // ---------- Objetos ----------

        /// <summary>El objeto de la escena con ese nombre (el que está a la mano primero), o Padre/índice para un hijo (un clon).</summary>
        public static GameObject Buscar(string nombre)
        {
            var partes = nombre.Split('/');
            var objetos = Motor.ObjetosEnOrden();
            var popup = Motor.Buscar<ViewsManager>(true).FirstOrDefault()?.PopUps.FirstOrDefault(p => p.activeSelf);
            var vista = Motor.Buscar<View>(true).FirstOrDefault();
            var pantalla = vista ? vista.childrenViews[vista.activeView] : null;
            // OrderBy is stable, so among equally close objects the first in Motor.ObjetosEnOrden
            // wins.
            var g = objetos.Where(o => o.name == partes[0]).OrderBy(o => Cercania(o, popup, pantalla)).FirstOrDefault()
                    ?? throw new ArgumentException("No hay un objeto llamado " + partes[0]);
            foreach (var p in partes.Skip(1))
            {
                // A numeric segment is always a child index, never a name, so a child named only
                // with digits cannot be reached by name.
                var t = int.TryParse(p, out int i) ? (i < g.transform.childCount ? g.transform.GetChild(i) : null) : g.transform.Find(p);
                g = t?.gameObject ?? throw new ArgumentException("No hay " + p + " en " + g.name);
            }
            return g;
        }

        /// <summary>Qué tan a la mano del usuario está el objeto: en el pop up abierto (0), en la pantalla a la vista (1), otro
        /// activo (2) o inactivo (3).</summary>
        static int Cercania(GameObject o, GameObject popup, GameObject pantalla)
        {
            // Inactivity is checked first, so an inactive object inside the open pop up still
            // ranks last.
            if (!o.activeInHierarchy) return 3;
            if (popup && o.transform.IsChildOf(popup.transform)) return 0;
            return pantalla && o.transform.IsChildOf(pantalla.transform) ? 1 : 2;
        }

        /// <summary>Lo que hace escribir en el objeto (se resuelve antes y corre como entrada del frame).</summary>
        static Action Escribir(string nombre, string texto)
        {
            // The object is looked up and the value parsed here, so a bad name or value throws
            // before any frame runs. Only the assignment runs inside the frame.
            var g = Buscar(nombre);
            // Setting text raises only onValueChanged, so onEndEdit is invoked by hand with the
            // same text. Listeners wired to the end of editing then run as when the user leaves
            // the field.
            if (g.GetComponent<InputField>() is InputField e) return () => { e.text = texto; e.onEndEdit.Invoke(texto); };
            if (g.GetComponent<Dropdown>() is Dropdown d) { int v = int.Parse(texto); return () => d.value = v; }
            if (g.GetComponent<Toggle>() is Toggle t) { bool v = bool.Parse(texto); return () => t.isOn = v; }
            if (g.GetComponent<ScrollRect>() is ScrollRect s) { float v = float.Parse(texto, CultureInfo.InvariantCulture); return () => s.verticalNormalizedPosition = v; }
            throw new ArgumentException(nombre + " no tiene InputField, Dropdown, Toggle ni ScrollRect");
        }

        /// <summary>Componente.Metodo (el componente de la escena con ese tipo) u objeto.Metodo (un componente de ese objeto);
        /// un objeto solo toca su botón o su toggle.</summary>
        static Action Tocar(string destino, List<string> argumentos)
        {
            int punto = destino.LastIndexOf('.');
            if (punto < 0)
            {
                var g = Buscar(destino);
                if (g.GetComponent<Button>() is Button b) return () => b.onClick.Invoke();
                // Inside a group a tap always turns the toggle on; outside one it flips.
                if (g.GetComponent<Toggle>() is Toggle t) return () => t.isOn = t.group ? true : !t.isOn;
                throw new ArgumentException(destino + " no tiene botón ni toggle");
            }
            string nombre = destino.Substring(0, punto), metodo = destino.Substring(punto + 1);
            // Matched by the type's short name across the scene, inactive included. If no type has
            // that name, the name is taken as an object and its scripts are searched.
            var candidatos = Motor.Buscar<MonoBehaviour>(true).Where(c => c.GetType().Name == nombre).ToList();
            if (candidatos.Count == 0) candidatos = Buscar(nombre).GetComponents<MonoBehaviour>().ToList();
            // Active and enabled components come first. The first public instance method with that
            // name and argument count wins, so overloads with equal counts are not told apart.
            foreach (var c in candidatos.OrderBy(c => c.isActiveAndEnabled ? 0 : 1))
            {
                var m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(x => x.Name == metodo && x.GetParameters().Length == argumentos.Count);
                if (m == null) continue;
                var valores = m.GetParameters().Select((p, i) => Convertir(argumentos[i], p.ParameterType)).ToArray();
                return () => m.Invoke(c, valores);
            }
            throw new ArgumentException("No hay " + nombre + "." + metodo + " con " + argumentos.Count + " argumentos");
        }

        static object Convertir(string arg, Type tipo)
        {
            if (tipo == typeof(string)) return arg;
            if (tipo == typeof(int)) return int.Parse(arg, CultureInfo.InvariantCulture);
            if (tipo == typeof(float)) return float.Parse(arg, CultureInfo.InvariantCulture);
            if (tipo == typeof(bool)) return bool.Parse(arg);
            if (tipo.IsEnum) return Enum.Parse(tipo, arg);
            // Any other type is read as an object name: the object itself for GameObject,
            // otherwise its component of that type.
            var g = Buscar(arg);
            if (tipo == typeof(GameObject)) return g;
            return g.GetComponent(tipo) ?? throw new ArgumentException(arg + " no tiene " + tipo.Name);
        }

        // ---------- Ver ----------

        /// <summary>La pantalla a la vista, el pop up abierto, cada Text, InputField, Dropdown y Toggle activo con su valor y
        /// cada botón que no es interactuable.</summary>
        public string Ver()
        {
            var s = new StringBuilder();
            var vista = Escena.Vista;
            int popup = Array.FindIndex(Escena.Emergentes.PopUps, p => p.activeSelf);
            s.AppendLine("Pantalla: " + vista.activeView + (popup >= 0 ? "   PopUp: " + popup : ""));
            // Only the active screen of the View is listed, and General is skipped. Pop ups, back
            // button and lock screen show only when active, since Mostrar drops inactive objects.
            foreach (Transform hijo in Escena.Canvas)
                if (hijo == vista.transform) Mostrar(vista.childrenViews[vista.activeView].transform, "", s);
                else if (hijo != Escena.General) Mostrar(hijo, "", s);
            return s.ToString();
        }

        static void Mostrar(Transform t, string ruta, StringBuilder s)
        {
            if (!t.gameObject.activeInHierarchy) return;
            var g = t.gameObject;
            bool clon = g.name.EndsWith("(Clone)") && t.parent != null;
            // Clones are named by sibling index, as Parent/index at the top and as a full path
            // below. This is the form Buscar accepts, e.g. Lista/2/Texto.
            string nombre = ruta.Length > 0 ? ruta + (clon ? t.GetSiblingIndex().ToString() : g.name)
                : clon ? t.parent.name + "/" + t.GetSiblingIndex() : g.name;
            // InputField and Dropdown are shown by value and not descended into, so their inner
            // Text objects are not listed again.
            if (g.GetComponent<InputField>() is InputField e) s.AppendLine("  " + nombre + ": [" + e.text + "]");
            else if (g.GetComponent<Dropdown>() is Dropdown d)
                s.AppendLine("  " + nombre + ": <" + (d.options.Count > d.value ? d.options[d.value].text : "") + "> (" + d.value + " de " + d.options.Count + ")");
            else
            {
                if (g.GetComponent<Toggle>() is Toggle tg) s.AppendLine("  " + nombre + ": " + (tg.isOn ? "(x)" : "( )") + (tg.interactable ? "" : " inactivo"));
                else if (g.GetComponent<Button>() is Button b && !b.interactable) s.AppendLine("  " + nombre + ": inactivo");
                // Newlines become " / " so each control stays on one line.
                if (g.GetComponent<Text>() is Text tx && tx.text.Length > 0) s.AppendLine("  " + nombre + ": " + tx.text.Replace("\n", " / "));
                foreach (Transform h in t) Mostrar(h, ruta.Length > 0 || clon ? nombre + "/" : "", s);
            }
        }
    }
}
