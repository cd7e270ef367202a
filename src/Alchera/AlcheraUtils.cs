/*
 * Static helpers that convert temperatures between Fahrenheit, Celsius and Kelvin, and that clamp,
 * rotate and mirror integer rectangles inside a texture of a given width and height. RotateRect
 * and flipRect both pass their input through boundRect first.
 */
using UnityEngine;
using System;

namespace Alchera {
    public class AlcheraUtils : MonoBehaviour {
        /// <summary>
        /// 36.5 °C expressed in Kelvin.
        /// </summary>
        public static float stdHumanTempKelvin = 309.65f;
        public static float maxHumanTempKelvin = 313.15f; //40 C

        public static float fahrenheitToKelvin(float fahrenheit) {
            // 0.5555556 approximates 5/9: 98.6 °F gives 37 °C, which is 310.15 K.
            return (fahrenheit - 32) * 0.5555556f + 273.15f;
        }
        public static float fahrenheitToCelsius(float fahrenheit) {
            return (fahrenheit - 32) * 5 / 9f;
        }
        public static float celsiusToKelvin(float celsius) {
            return celsius + 273.15f;
        }
        public static float celsiusToFahrenheit(float celsius) {
            return celsius * 9 / 5f + 32;
        }
        public static float kelvinToCelsius(float kelvin) {
            return kelvin - 273.15f;
        }
        public static float kelvinToFahrenheit(float kelvin) {
            return (kelvin - 273.15f) * 1.8f + 32;
        }

        /// <summary>
        /// Raises negative minimums to 0 and trims the size so the rect ends at the texture edge: x
        /// = 80 with width 50 in a 100-wide texture keeps x at 80 and cuts the width to 20, and x =
        /// -10 with width 50 moves x to 0 and cuts the width to 40.
        /// </summary>
        public static RectInt boundRect(RectInt rect, int width, int height) {
            return new RectInt(
                Mathf.Max(rect.xMin, 0),
                Mathf.Max(rect.yMin, 0),
                Mathf.Min(width, rect.xMax) - Mathf.Max(rect.xMin, 0),
                Mathf.Min(height, rect.yMax) - Mathf.Max(rect.yMin, 0)
            );
        }
        public static RectInt RotateRect(RectInt rect, int width, int height, int cwAngle) {
            RectInt boundedRect = boundRect(rect, width, height);

            switch(cwAngle) {
                case 0:
                return boundedRect;
                case 90:
                // A 90 degree clockwise turn swaps width and height; in a 640 by 480 texture, (10,
                // 20, 100, 50) becomes (410, 10, 50, 100).
                return new RectInt(height - boundedRect.yMax, boundedRect.xMin, boundedRect.height, boundedRect.width);
                case 180:
                return new RectInt(width - boundedRect.xMax, height - boundedRect.yMax, boundedRect.width, boundedRect.height);
                case 270:
                return new RectInt(boundedRect.yMin, width - boundedRect.xMax, boundedRect.height, boundedRect.width);
            }

            // Only 0, 90, 180 and 270 are accepted; any other angle, including -90 or 360, throws.
            throw new System.ArgumentException("RotateRect: wrong angle");
        }
        public static RectInt flipRect(RectInt rect, int width, int height, bool isXorY) {
            RectInt boundedRect = boundRect(rect, width, height);

            //isXorY
            // true           width
            // false          height
            if(isXorY == true) {
                // true mirrors left to right about the texture width, false mirrors top to bottom
                // about its height; the size stays the same.
                return new RectInt(
                    Mathf.Max(0, width - boundedRect.xMax),
                    Mathf.Max(0, boundedRect.yMin),
                    boundedRect.width,
                    boundedRect.height
                    );
            } else {
                return new RectInt(
                    Mathf.Max(0, boundedRect.xMin),
                    Mathf.Max(0, height - boundedRect.yMax),
                    boundedRect.width,
                    boundedRect.height
                    );
            }
        }

    }
}
