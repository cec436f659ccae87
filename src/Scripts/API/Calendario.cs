/*
 * Draws one month on a grid of UI buttons and marks the days that appear in the AGENDADAS and
 * RETRASADAS lists of a reply. Start collects the buttons and their Text labels once.
 * ReestablecerCalendario then jumps to today's month, and GenerarCalendario fills the grid with
 * the end of the previous month, the shown month and the start of the next month. Only days of the
 * shown month from today on are left clickable. MoverFechas steps one month at a time and keeps
 * MesActual, AnioActual and Ahora in step, which ColocarAroEnDia needs to build FechaSeleccionada.
 * The PreguntarPor methods start the query, the ResultadoConsulta methods parse the reply, and the
 * ConsultarMes methods put a sprite on each matching day.
 */
using UnityEngine.UI;
using System;
using UnityEngine;
using System.Globalization;

public class Calendario : MonoBehaviour
{
    //Variables COmunes       
    public Text LabelNombreMes;
    /// <summary>
    /// Day buttons in grid order, with slot 0 a Sunday. The grid needs at least 37 slots: day 1 can
    /// fall in slot 6, and a 31-day month then ends in slot 36.
    /// </summary>
    public Button[] BotonesCalendario;

    /// <summary>
    /// The Text on each button's own GameObject, at the same index as its button. The ConsultarMes
    /// methods read these labels back to find days.
    /// </summary>
    Text[] LabelsDias;

    public RectTransform Contenedor;
    public Image Circulo;
    public Image CirculoAgendado;
    /// <summary>
    /// The date whose month is on screen. After a reset it is the current moment; after MoverFechas
    /// it is the 1st of the month. Only its Year and Month are read.
    /// </summary>
    public DateTime Ahora;
    /// <summary>
    /// Today as taken at the last reset. It is used to lock days before today and to decide when
    /// BotonAtras is disabled.
    /// </summary>
    public DateTime Hoy;
    public DayOfWeek Dia;
    /// <summary>
    /// The shown month (1 to 12) and year. They must agree with Ahora, because the grid is drawn
    /// from Ahora while ColocarAroEnDia and ConsultarMes use these values.
    /// </summary>
    public int MesActual;
    public int AnioActual;
    public Button BotonAtras;
    public DateTime FechaSeleccionada;
    public DateTime FechaAgendada;

    [Header ("Variables para consultas")]
    public ConsultasAPI ConsultaAgenda;
    public ResultadoInstalaciones ResultadoAgenda;
    public InstalacionesClientes ResultadoAgendaInstalador;
    public Sprite spriteAgendado;
    public Sprite spriteRetrasado;
    /// <summary>
    /// Screen controller found at Start. The PreguntarPor methods read its activeView and edit its
    /// PantallasAtras.
    /// </summary>
    View _view;

    [Header ("Variables para pop Up instalacion")]
    ArregloInstalaciones InstalacionTarget;

    void Start()
    {
        //Esto solo funciona si no es que viene vacio el parametro
        if (Contenedor != null)
        {
            // Only active child buttons are taken, so grid order follows the child order under
            // Contenedor.
            BotonesCalendario = Contenedor.GetComponentsInChildren<Button>(false);
        }       

        //Generar Arreglo de TextBox
        LabelsDias = new Text[BotonesCalendario.Length];
        for (int i = 0; i < BotonesCalendario.Length; i++)
        {
            // GetComponent looks on the button itself, not its children, so each button object
            // must carry its own Text.
            LabelsDias[i] = BotonesCalendario[i].GetComponent<Text>();
        }
        
        ReestablecerCalendario();
        // This is set after the grid is drawn, so it replaces the date that ColocarAroEnDia picked
        // during drawing.
        FechaSeleccionada = DateTime.Today;
        _view = GameObject.FindObjectOfType<View>();
    }

    public void ReestablecerCalendario()
    {
        Hoy = Ahora = System.DateTime.Now;
        Dia = Ahora.DayOfWeek;
        MesActual = Ahora.Month;
        AnioActual = Ahora.Year;

        //Intereactividad
        BotonAtras.interactable = false;

        GenerarCalendario();
    }

    /// <summary>
    /// Moves the shown month one step, forward when Avanzar is true. A back step is refused while
    /// the shown month and year are both at or before today's. For example, if today is in March,
    /// going back from March does nothing; going back from April moves to March and disables
    /// BotonAtras.
    /// </summary>
    public void MoverFechas(bool Avanzar)
    {
        //Si la fecha mostrada es igual o menor a la actual, no dejar retroceder.
        if (MesActual <= DateTime.Now.Month)
        {
            if (AnioActual <= DateTime.Now.Year)
            {
                if (!Avanzar)
                {
                    return;
                }
            }
        }

        if (Avanzar)
        {
            MesActual++;
            BotonAtras.interactable = true;
        }
        else
        {
            MesActual--;

            if (MesActual <= Hoy.Month && AnioActual <= Hoy.Year)
            {
                BotonAtras.interactable = false;
            }
        }

        // Wraps the month and carries the year. Going forward from December gives 13, which
        // becomes January of the next year. Going back from January gives 0, which becomes
        // December of the year before.
        if (MesActual > 12)
        {
            MesActual = 1;
            AnioActual++;
        }

        if (MesActual == 0)
        {
            MesActual = 12;
            AnioActual--;
        }

        Ahora = new DateTime(AnioActual, MesActual, 1);

        GenerarCalendario();
    }

    /// <summary>
    /// Fills every slot for the month in Ahora. The weekday of the previous month's last day
    /// (Sunday 0 to Friday 5, Saturday -1) becomes DiaPrimeroMesActual, and day 1 goes in slot
    /// DiaPrimeroMesActual + 1.
    /// </summary>
    public void GenerarCalendario()
    {
        //Colocar el nombre del mes
        switch (Ahora.Month)
        {           
            case 1:
                LabelNombreMes.text = "Enero";
                break;

            case 2:
                LabelNombreMes.text = "Febrero";
                break;

            case 3:
                LabelNombreMes.text = "Marzo";
                break;

            case 4:
                LabelNombreMes.text = "Abril";
                break;

            case 5:
                LabelNombreMes.text = "Mayo";
                break;

            case 6:
                LabelNombreMes.text = "Junio";
                break;

            case 7:
                LabelNombreMes.text = "Julio";
                break;

            case 8:
                LabelNombreMes.text = "Agosto";
                break;

            case 9:
                LabelNombreMes.text = "Septiembre";
                break;

            case 10:
                LabelNombreMes.text = "Octubre";
                break;

            case 11:
                LabelNombreMes.text = "Noviembre";
                break;

            case 12:
                LabelNombreMes.text = "Diciembre";
                break;

            default:
                break;
        }

        int MesAnterior = Ahora.Month - 1;
        // Days in the previous month, using December of the year before when the shown month is
        // January. For example, showing March 2024 gives 29.
        int DiasMes = DateTime.DaysInMonth(MesAnterior <= 0 ? Ahora.Year - 1 : Ahora.Year , MesAnterior <= 0 ? 12: MesAnterior);
        int Conteo = 0;
        DateTime ultimodiaanterior = new DateTime(MesAnterior == 0 ? Ahora.Year - 1: Ahora.Year, MesAnterior == 0 ?  12 : MesAnterior, DiasMes);
        int DiaPrimeroMesActual = 0;

        switch (ultimodiaanterior.DayOfWeek)
        {
            // Saturday maps to -1 because the 1st is then a Sunday and takes slot 0, which leaves
            // no leading days.
            case DayOfWeek.Sunday:
                DiaPrimeroMesActual = 0;
                break;

            case DayOfWeek.Monday:
                DiaPrimeroMesActual = 1;
                break;

            case DayOfWeek.Tuesday:
                DiaPrimeroMesActual = 2;
                break;

            case DayOfWeek.Wednesday:
                DiaPrimeroMesActual = 3;
                break;

            case DayOfWeek.Thursday:
                DiaPrimeroMesActual = 4;
                break;

            case DayOfWeek.Friday:
                DiaPrimeroMesActual = 5;
                break;

            case DayOfWeek.Saturday:
                DiaPrimeroMesActual = -1;
                break;

            default:
                DiaPrimeroMesActual = -1;
                break;
        }

        if (DiaPrimeroMesActual > 0)
        {
            LabelsDias[DiaPrimeroMesActual].text = DiasMes.ToString();
            BotonesCalendario[DiaPrimeroMesActual].interactable = false;     
        }

        // Fills the slots to the left by counting down, so Conteo ends equal to
        // DiaPrimeroMesActual. Example: a Wednesday 31st puts 28, 29, 30 and 31 in slots 0 to 3,
        // and Conteo is 3.
        for (int i = DiaPrimeroMesActual - 1; i >= 0; i--)
        {
            DiasMes--;
            LabelsDias[i].text = DiasMes.ToString();
            Conteo++;        
            BotonesCalendario[i].interactable = false;
        }        

        //Colocar domingos si la fecha es domingo
        if (DiaPrimeroMesActual == 0)
        {
            // With a Sunday ending, the loop above does not run and Conteo is still 0, so slot 0
            // gets the last day.
            LabelsDias[Conteo].text = DiasMes.ToString ();
            BotonesCalendario[Conteo].interactable = false;
        }
        

        // Days of the shown month start clickable. In the current month and year, days before
        // today are locked again.
        for (int i = 1; i <= DateTime.DaysInMonth(Ahora.Year, Ahora.Month); i++)
        {
            LabelsDias[DiaPrimeroMesActual + i].text = i.ToString ();
            Conteo++;
            BotonesCalendario[DiaPrimeroMesActual + i].interactable = true;

            //Desactivar si no es hoy
            //Estamos comparando por el mes ya que comparar toda la fecha es muy complicado
            if (i < Hoy.Day && Ahora.Month == Hoy.Month && Ahora.Year == Hoy.Year)
            {
                BotonesCalendario[DiaPrimeroMesActual + i].interactable = false;
            }
        }

        // First slot after the shown month. Conteo leaves out the previous month's last-day slot,
        // so 1 is added back unless there was none (-1). Example: DiaPrimeroMesActual 3 and a
        // 30-day month give Conteo 33, so the next slot is 34.
        int indiceSiguienteMes = Conteo + (DiaPrimeroMesActual == -1 ? 0 : 1);

        for (int i = indiceSiguienteMes; i < BotonesCalendario.Length; i++)
        {
            LabelsDias[i].text = ((i - indiceSiguienteMes) + 1).ToString();
            BotonesCalendario[i].interactable = false;
        }

        // The ring goes on the first clickable slot. That is today in the current month and day 1
        // in a later month.
        if (Circulo != null)
        {
            for (int i = 0; i < BotonesCalendario.Length; i++)
            {
                if (BotonesCalendario[i].interactable)
                {
                    ColocarAroEnDia(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The button's label text is parsed as the day of the shown month.
    /// </summary>
    public void ColocarAroEnDia(int Indice)
    {        
        // Passing false keeps the ring's local values, so zeroing localPosition then puts it at
        // the button's pivot.
        Circulo.rectTransform.SetParent(BotonesCalendario[Indice].transform, false);
        Circulo.rectTransform.localPosition = Vector3.zero;
       
        FechaSeleccionada = new DateTime(AnioActual, MesActual, int.Parse( BotonesCalendario[Indice].GetComponent <Text>().text));
    }

    /// <summary>
    /// Returns at once if screen 13 is active. When the toggle is on, it starts the request, shows
    /// screen 13 and locks the toggle. After the first check, it removes 14 from PantallasAtras
    /// whether or not the toggle is on.
    /// </summary>
    public void PreguntarPorAgenda (Toggle tog)
    {
        if (_view.activeView == 13)
        {
            return;
        }
            
        if (tog.isOn)
        {            
            ConsultaAgenda.ConsultaConHeaders ();            
            _view.goToIndexNoMov(13);
            tog.interactable = false;
        }

        if (_view.PantallasAtras.Contains(14))
        {
            _view.PantallasAtras.Remove(14);
        }
    }

    /// <summary>
    /// Same flow for screen 4, except the screen changes before the request starts, and both 5 and
    /// 4 are removed from PantallasAtras.
    /// </summary>
    public void PreguntarPorAgendaInstalador (Toggle tog)
    {
        if (_view.activeView == 4)
        {
            return;
        }
            
        if (tog.isOn)
        {
            _view.goToIndexNoMov(4);
            tog.interactable = false;
            ConsultaAgenda.ConsultaConHeaders ();
        }

        if (_view.PantallasAtras.Contains(5))
        {
            _view.PantallasAtras.Remove(5);
        }

        if (_view.PantallasAtras.Contains(4))
        {
            _view.PantallasAtras.Remove(4);
        }
    }

    /// <summary>
    /// Parses the text in ConsultaAgenda.Resultado. ConsultarMesAgenda reads the result, so this
    /// must run for each new reply first.
    /// </summary>
    public void ResultadoConsultaInstalacionesAGRE ()
    {
        ResultadoAgenda = new ResultadoInstalaciones ();
        ResultadoAgenda = JsonUtility.FromJson<ResultadoInstalaciones> (ConsultaAgenda.Resultado);
    }

    public void ResultadoConsultaInstalacionesInstaladorAGRE ()
    {
        ResultadoAgendaInstalador = new InstalacionesClientes ();
        ResultadoAgendaInstalador = JsonUtility.FromJson<InstalacionesClientes> (ConsultaAgenda.Resultado);
    }

    /// <summary>
    /// Hides all markers, then marks AGENDADAS dates and then RETRASADAS dates that fall in the
    /// shown month and year. A day in both lists keeps spriteRetrasado because that pass runs
    /// second. Marked days become clickable even if they were locked as past.
    /// </summary>
    public void ConsultarMesAgenda ()
    {
        //Limpiar Elementos
        for (int i = 0; i < BotonesCalendario.Length; i++)
        {
            // Clears the markers left from the month shown before.
            BotonesCalendario[i].transform.GetChild(0).gameObject.SetActive (false);
        }

        
        //Comenzar por las agendadas
        DateTime FechaBucle;
        for (int i = 0; i < ResultadoAgenda.AGENDADAS.Length; i++)
        {
            // The text must match "dd/MM/yyyy HH:mm:ss" exactly. Otherwise ParseExact throws, and
            // the remaining entries are not marked.
            FechaBucle = DateTime.ParseExact(ResultadoAgenda.AGENDADAS[i].FECHAAGENDADA, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture.DateTimeFormat);            

            if (AnioActual == FechaBucle.Year)
            {
                if (MesActual == FechaBucle.Month)
                {
                    // Slots are skipped until the label "1", because leading days (always 23 or
                    // more) could match. For example, a date on the 30th would otherwise hit a
                    // leading 30. Breaking at the first match also skips the trailing next-month
                    // labels.
                    bool esElprimero = true;
                    //Llegar al mismo dia
                    for (int dias = 0; dias < BotonesCalendario.Length; dias++)
                    {                        
                        if (BotonesCalendario[dias].GetComponent <Text>().text.Equals ("1"))
                        {
                            esElprimero = false;
                        }

                        if (esElprimero)
                        {
                            continue;
                        }

                        if (FechaBucle.Day.ToString ().Equals (BotonesCalendario[dias].GetComponent <Text>().text))
                        {
                            BotonesCalendario[dias].GetComponentInChildren<Image>(true).gameObject.SetActive (true);
                            BotonesCalendario[dias].GetComponentInChildren<Image>(true).sprite = spriteAgendado;
                            BotonesCalendario[dias].interactable = true;
                            break;
                        }
                    }
                }
            }
        }

        //Ahora los de retrasada
        for (int i = 0; i < ResultadoAgenda.RETRASADAS.Length; i++)
        {            
            // Same search as above, but setting spriteRetrasado.
            FechaBucle = DateTime.ParseExact(ResultadoAgenda.RETRASADAS[i].FECHAAGENDADA, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture.DateTimeFormat);           

            if (AnioActual == FechaBucle.Year)
            {
                if (MesActual == FechaBucle.Month)
                {
                    bool esElprimero = true;
                    //Llegar al mismo dia
                    for (int dias = 0; dias < BotonesCalendario.Length; dias++)
                    {                        
                        if (BotonesCalendario[dias].GetComponent <Text>().text.Equals ("1"))
                        {
                            esElprimero = false;
                        }

                        if (esElprimero)
                        {
                            continue;
                        }

                        if (FechaBucle.Day.ToString ().Equals (BotonesCalendario[dias].GetComponent <Text>().text))
                        {
                            BotonesCalendario[dias].GetComponentInChildren<Image>(true).gameObject.SetActive (true);
                            BotonesCalendario[dias].GetComponentInChildren<Image>(true).sprite = spriteRetrasado;
                            BotonesCalendario[dias].interactable = true;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same as ConsultarMesAgenda, but it reads ResultadoAgendaInstalador and logs each AGENDADAS
    /// date string before parsing it.
    /// </summary>
    public void ConsultarMesAgendaInstalador ()
    {
        //Limpiar Elementos
        for (int i = 0; i < BotonesCalendario.Length; i++)
        {
            BotonesCalendario[i].transform.GetChild(0).gameObject.SetActive (false);
        }

        
        //Comenzar por las agendadas
        DateTime FechaBucle;
        for (int i = 0; i < ResultadoAgendaInstalador.AGENDADAS.Length; i++)
        {
            Debug.Log (ResultadoAgendaInstalador.AGENDADAS[i].FECHAAGENDADA);
            FechaBucle = DateTime.ParseExact(ResultadoAgendaInstalador.AGENDADAS[i].FECHAAGENDADA, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture.DateTimeFormat);

            if (AnioActual == FechaBucle.Year)
            {
                if (MesActual == FechaBucle.Month)
                {
                    bool esElprimero = true;
                    //Llegar al mismo dia
                    for (int dias = 0; dias < BotonesCalendario.Length; dias++)
                    {                        
                        if (BotonesCalendario[dias].GetComponent <Text>().text.Equals ("1"))
                        {
                            esElprimero = false;
                        }

                        if (esElprimero)
                        {
                            continue;
                        }

                        if (FechaBucle.Day.ToString ().Equals (BotonesCalendario[dias].GetComponent <Text>().text))
                        {
                            BotonesCalendario[dias].GetComponentInChildren<Image>(true).gameObject.SetActive (true);
                            BotonesCalendario[dias].GetComponentInChildren<Image>(true).sprite = spriteAgendado;
                            BotonesCalendario[dias].interactable = true;
                            break;
                        }
                    }
                }
            }
        }

        //Ahora los de retrasada
        for (int i = 0; i < ResultadoAgendaInstalador.RETRASADAS.Length; i++)
        {            
            FechaBucle = DateTime.ParseExact(ResultadoAgendaInstalador.RETRASADAS[i].FECHAAGENDADA, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture.DateTimeFormat);           

            if (AnioActual == FechaBucle.Year)
            {
                if (MesActual == FechaBucle.Month)
                {
                    bool esElprimero = true;
                    //Llegar al mismo dia
                    for (int dias = 0; dias < BotonesCalendario.Length; dias++)
                    {                        
                        if (BotonesCalendario[dias].GetComponent <Text>().text.Equals ("1") )
                        {
                            esElprimero = false;
                        }

                        if (esElprimero)
                        {
                            continue;
                        }

                        if (FechaBucle.Day.ToString ().Equals (BotonesCalendario[dias].GetComponent <Text>().text))
                        {
                            BotonesCalendario[dias].GetComponentInChildren<Image>(true).gameObject.SetActive (true);
                            BotonesCalendario[dias].GetComponentInChildren<Image>(true).sprite = spriteRetrasado;
                            BotonesCalendario[dias].interactable = true;
                            break;
                        }
                    }
                }
            }
        }
    }
}
