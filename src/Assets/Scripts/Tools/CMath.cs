using System;

namespace Assets.Scripts.Tools
{
    public class Tuple<T, S>
    {
        public T First;
        public S Second;

        public Tuple(T first, S second)
        {
            First = first;
            Second = second;
        }

        public Tuple()
        {
            First = default(T);
            Second = default(S);
        }
    }

/// <summary>
/// Улучшенная работа с уже существующей мат. библиотекой.
/// </summary>
public static class EnhancedMath
{
        /// <summary>
        /// Округление до определенной точности в определенном направлении.
        /// </summary>
        /// <param name="value">Значение производимое округление.</param>
        /// <param name="precision">Указывает до какого выполнять округление.</param>
        /// <param name="roundingDirection">Направление в каком округлять.</param>
        /// <returns>Округленное значение.</returns>
        private static double Round(double value, int precision, RoundingDirection roundingDirection)
        {
            RoundingFunction round = roundingDirection == RoundingDirection.Up ? (RoundingFunction)Math.Ceiling
                                                                               : (RoundingFunction)Math.Floor;

            value *= Math.Pow(10, precision);
            value = round(value);
            return value * Math.Pow(10, -1 * precision);
        }

        /// <summary>
        /// Округление до определенной точности в большую сторону.
        /// </summary>
        /// <param name="value">Значение производимое округление.</param>
        /// <param name="precision">Указывает до какого выполнять округление.</param>
        /// <returns>Округленное значение в большую сторону.</returns>
        public static double RoundUp(double value, int precision)
        {
            return Round(value, precision, RoundingDirection.Up);
        }

        /// <summary>
        /// Округление до определенной точности в меньшую сторону.
        /// </summary>
        /// <param name="value">Значение производимое округление.</param>
        /// <param name="precision">Указывает до какого выполнять округление.</param>
        /// <returns>Округленное значение в меньшую сторону.</returns>
        public static double RoundDown(double value, int precision)
        {
            return Round(value, precision, RoundingDirection.Down);
        }

        /// <summary>
        /// Направление округление.
        /// </summary>
        private enum RoundingDirection { Up, Down }

        /// <summary>
        /// Делегат, реализующий округление.
        /// </summary>
        /// <param name="value">Значение производимое округление.</param>
        private delegate double RoundingFunction(double value);
    }
}
