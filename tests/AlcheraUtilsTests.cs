/*
 * Checks AlcheraUtils against hand-worked values: conversions between the three temperature
 * scales, clamping a rectangle to a texture, turning it by quarter turns and mirroring it, one
 * xUnit fact per group.
 */
using System;
using Alchera;
using UnityEngine;
using Xunit;

// Jobs C1 and C2: the temperature conversions and the rectangle helpers the tablet's face-in-box
// test rests on.
public class AlcheraUtilsTests
{
    [Fact]
    public void TemperaturesConvertBetweenFahrenheitCelsiusAndKelvin()
    {
        // The last argument of Assert.Equal is the number of decimal places compared: 98.6 °F is
        // 37 °C, so 310.15 K to two places.
        Assert.Equal(310.15f, AlcheraUtils.fahrenheitToKelvin(98.6f), 2);
        Assert.Equal(100f, AlcheraUtils.fahrenheitToCelsius(212f), 3);
        Assert.Equal(273.15f, AlcheraUtils.celsiusToKelvin(0f), 3);
        Assert.Equal(212f, AlcheraUtils.celsiusToFahrenheit(100f), 3);
        Assert.Equal(36.5f, AlcheraUtils.kelvinToCelsius(AlcheraUtils.stdHumanTempKelvin), 3);
        Assert.Equal(212f, AlcheraUtils.kelvinToFahrenheit(373.15f), 2);
    }

    [Fact]
    public void BoundRectKeepsTheRectInsideTheTexture()
    {
        Assert.Equal(new RectInt(80, 10, 20, 30), AlcheraUtils.boundRect(new RectInt(80, 10, 50, 30), 100, 100));
        // A negative origin moves to 0 and the size shrinks by the part cut off: width 50 - 10 =
        // 40, height 30 - 5 = 25.
        Assert.Equal(new RectInt(0, 0, 40, 25), AlcheraUtils.boundRect(new RectInt(-10, -5, 50, 30), 100, 100));
        Assert.Equal(new RectInt(10, 90, 20, 10), AlcheraUtils.boundRect(new RectInt(10, 90, 20, 40), 100, 100));
    }

    [Fact]
    public void RotateRectTurnsClockwiseInQuarterTurnsOnly()
    {
        var rect = new RectInt(10, 20, 100, 50);
        Assert.Equal(rect, AlcheraUtils.RotateRect(rect, 640, 480, 0));
        // A quarter turn in a 640 x 480 texture swaps width and height, and the expected x is 480
        // - 20 - 50 = 410 with y = 10; a half turn gives 640 - 10 - 100 = 530 and 480 - 20 - 50 =
        // 410.
        Assert.Equal(new RectInt(410, 10, 50, 100), AlcheraUtils.RotateRect(rect, 640, 480, 90));
        Assert.Equal(new RectInt(530, 410, 100, 50), AlcheraUtils.RotateRect(rect, 640, 480, 180));
        Assert.Equal(new RectInt(20, 530, 50, 100), AlcheraUtils.RotateRect(rect, 640, 480, 270));
        Assert.Throws<ArgumentException>(() => AlcheraUtils.RotateRect(rect, 640, 480, -90));
        Assert.Throws<ArgumentException>(() => AlcheraUtils.RotateRect(rect, 640, 480, 360));
    }

    [Fact]
    public void FlipRectMirrorsAcrossWidthOrHeight()
    {
        var rect = new RectInt(10, 20, 100, 50);
        Assert.Equal(new RectInt(530, 20, 100, 50), AlcheraUtils.flipRect(rect, 640, 480, true));
        Assert.Equal(new RectInt(10, 410, 100, 50), AlcheraUtils.flipRect(rect, 640, 480, false));
    }
}
