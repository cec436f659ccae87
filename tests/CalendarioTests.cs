/*
 * Checks Calendario on a hand-built scene with a month label, a back button, a circle image and a
 * container of 42 day buttons, each with a Text and a hidden "Marca" image. The grid is read by
 * cell index. The first of the month sits at the cell numbered by its weekday, with Sunday as 0,
 * and the cells around it show days of the neighbouring months.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CalendarioTests : PruebaConEscena
{
    Calendario calendario;

    /// <summary>El calendario como lo arma su escena: 42 botones de día con su texto y un marcador hijo.</summary>
    void ArmarCalendario()
    {
        Motor.CargarEscena(() =>
        {
            Objeto<View>("View");
            calendario = Objeto<Calendario>("Calendario");
            calendario.LabelNombreMes = Objeto<Text>("LabelNombreMes");
            calendario.BotonAtras = Objeto<Button>("BotonAtras");
            calendario.Contenedor = Objeto<RectTransform>("Contenedor");
            // 42 cells are six weeks of seven. That covers the longest case, a 31-day month
            // starting on Saturday, which fills cells 6 to 36.
            for (int i = 0; i < 42; i++)
            {
                var dia = Objeto<Button>("Dia" + i, calendario.Contenedor);
                dia.gameObject.AddComponent<Text>();
                Objeto<Image>("Marca", dia.transform).gameObject.SetActive(false);
            }
            calendario.Circulo = Objeto<Image>("Circulo");
        });
        Motor.EjecutarFrame();
    }

    static readonly string[] Meses = { "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio", "Julio", "Agosto", "Septiembre", "Octubre", "Noviembre", "Diciembre" };

    /// <summary>
    /// Returns the number shown on grid cell i, as text.
    /// </summary>
    string Dia(int i) => calendario.BotonesCalendario[i].GetComponent<Text>().text;

    [Fact]
    public void ElMesActualSeArmaDesdeElDomingoYSoloDejaElegirDesdeHoy()
    {
        ArmarCalendario();
        var hoy = DateTime.Today;
        var primero = new DateTime(hoy.Year, hoy.Month, 1);
        // A month starting on a Wednesday gives inicio 3. Day 1 is cell 3, day 30 of a 30-day
        // month is cell 32, and cell 33 shows the next month's "1".
        int inicio = (int)primero.DayOfWeek;
        int dias = DateTime.DaysInMonth(hoy.Year, hoy.Month);

        Assert.Equal(Meses[hoy.Month - 1], calendario.LabelNombreMes.text);
        Assert.Equal("1", Dia(inicio));
        Assert.Equal(dias.ToString(), Dia(inicio + dias - 1));
        Assert.Equal("1", Dia(inicio + dias));
        var anterior = primero.AddDays(-1);
        // Only a month that does not start on Sunday has a cell before day 1, and that cell must
        // show the previous month's last day.
        if (inicio > 0) Assert.Equal(anterior.Day.ToString(), Dia(inicio - 1));
        for (int d = 1; d <= dias; d++)
            Assert.Equal(d >= hoy.Day, calendario.BotonesCalendario[inicio + d - 1].interactable);
        Assert.False(calendario.BotonesCalendario[inicio + dias].interactable);
        Assert.Equal(hoy, calendario.FechaSeleccionada);
        // The selection circle is moved under today's button, so its parent is that button's
        // transform.
        Assert.Same(calendario.BotonesCalendario[inicio + hoy.Day - 1].transform, calendario.Circulo.transform.parent);
    }

    [Fact]
    public void NoRetrocedeAntesDelMesActualYAvanzaCambiandoDeAnio()
    {
        ArmarCalendario();
        var hoy = DateTime.Today;
        // Stepping back from the current month is refused: the month stays the same and the back
        // button stays disabled.
        calendario.MoverFechas(false);
        Assert.Equal(hoy.Month, calendario.MesActual);
        Assert.False(calendario.BotonAtras.interactable);

        for (int i = 0; i < 12; i++) calendario.MoverFechas(true);
        Assert.Equal(hoy.Month, calendario.MesActual);
        Assert.Equal(hoy.Year + 1, calendario.AnioActual);
        Assert.True(calendario.BotonAtras.interactable);
        var primero = new DateTime(hoy.Year + 1, hoy.Month, 1);
        Assert.Equal("1", Dia((int)primero.DayOfWeek));
        Assert.True(calendario.BotonesCalendario[(int)primero.DayOfWeek].interactable);

        // With today in March, twelve steps forward reach March of next year. One step back then
        // reaches February, the same month AddMonths(11) gives.
        calendario.MoverFechas(false);
        Assert.Equal(hoy.AddMonths(11).Month, calendario.MesActual);
        Assert.Equal(Meses[hoy.AddMonths(11).Month - 1], calendario.LabelNombreMes.text);
    }
}
