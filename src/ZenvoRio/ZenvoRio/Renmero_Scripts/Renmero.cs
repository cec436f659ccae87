using UnityEngine;

namespace RenmeroScripts
{
    /// <summary>
    /// Registro de mensajes de los scripts en la consola.
    /// </summary>
    public static class Renmero
    {
        public static void Log(string mensaje)
        {
            Debug.Log(mensaje);
        }
    }
}
