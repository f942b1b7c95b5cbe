using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using System.Linq;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// Набор различных вычислительных и форматирующих функций, сильно упрощающих работу разработчика.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Класс таймера.
        /// </summary>
        public class Timer
        {
            /// <summary>
            /// Объект, производящий измерения.
            /// </summary>
            private readonly Stopwatch _watch;

            /// <summary>
            /// Количество измерений.
            /// </summary>
            private int _samples;

            /// <summary>
            /// Последнее перное значение.
            /// </summary>
            private long _lastTime;

            /// <summary>
            /// Конструктор.
            /// </summary>
            public Timer()
            {
                _watch = new Stopwatch();
            }

            /// <summary>
            /// Последнее измерение.
            /// </summary>
            public float ElapsedTime
            {
                get
                {
                    return _lastTime;
                }
            }

            /// <summary>
            /// Среднее время измерений.
            /// </summary>
            public float AverageTime
            {
                get
                {
                    return (float)_lastTime / _samples;
                }
            }

            /// <summary>
            /// Запустить таймер.
            /// </summary>
            public void StartTimer()
            {
                _watch.Reset();
                _watch.Start();
            }

            /// <summary>
            /// Остановить таймер.
            /// </summary>
            /// <returns>Значение замера в миллисекундах.</returns>
            public float StopTimer()
            {
                _watch.Stop();
                return _lastTime = _watch.ElapsedMilliseconds;
            }

            /// <summary>
            /// Запустить в режиме усреднения.
            /// </summary>
            public void StartAverageTimer()
            {
                _watch.Start();
            }

            /// <summary>
            /// Остановить работу в режиме усреднения.
            /// </summary>
            /// <returns>Среднее значение всех измерений.</returns>
            public float StopAverageTimer()
            {
                _watch.Stop();
                _lastTime = _watch.ElapsedMilliseconds;        
                return (float)_lastTime / ++_samples;
            }
        }

        /// <summary>
        /// Генератор случайных чисел.
        /// </summary>
        private static readonly System.Random _random = new System.Random();

        /// <summary>
        /// Свойство которое проверяет инициализированны ли "статические" свойства.
        /// </summary>
        private static bool _isStaticPropertiesInitialized;

        /// <summary>
        /// Ratio.
        /// </summary>
        private static float _ratio;

        /// <summary>
        /// Разрешение.
        /// </summary>
        private static Vector2 _resolution;

        /// <summary>
        /// Создает случайную строку из заглавных латинских букв.
        /// </summary>
        /// <param name="size">Длина строки.</param>
        public static string RandomString(int size)
        {
            var builder = new StringBuilder();
            for (int i = 0; i < size; i++)
            {
                char ch = Convert.ToChar(Convert.ToInt32(Mathf.Floor((float)(26d * _random.NextDouble() + 65d))));
                builder.Append(ch);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Свойство получения отношения разрешений.
        /// </summary>
        public static float NGUIScreenRatio
        {
            get
            {
                return Ratio;
            }
        }

        /// <summary>
        /// Свойство получения текущего разрешения.
        /// </summary>
        public static Vector2 NGUIScreenResolution
        {
            get
            {
                return Resolution;
            }
        }

        /// <summary>
        /// Свойство получения Ratio.
        /// </summary>
        public static float Ratio
        {
            get
            {
                if (!_isStaticPropertiesInitialized)
                {
                    var uIRoots = NGUITools.FindActive<UIRoot>();
                    _ratio =(float) uIRoots.Single(root => root.name == "UI").manualHeight / Screen.height;
                    _resolution = new Vector2(Screen.width * _ratio, Screen.height * _ratio);
                    _isStaticPropertiesInitialized = true;
                }

                return _ratio;
            }
        }

        /// <summary>
        /// Свойство получения текущего разрешения экрана.
        /// </summary>
        public static Vector2 Resolution
        {
            get
            {
                if (!_isStaticPropertiesInitialized)
                {
                    var uIRoots = NGUITools.FindActive<UIRoot>();
                    _ratio = (float)uIRoots.Single(root => root.name == "UI").manualHeight / Screen.height;
                    _resolution = new Vector2(Screen.width * NGUIScreenRatio, Screen.height * NGUIScreenRatio);
                    _isStaticPropertiesInitialized = true;
                }
                return _resolution;
            }
        }

        /// <summary>
        /// Проверка на то, что в строке нет иностранного алфавита.
        /// </summary>
        public static bool IsASCIIString(string str)
        {
            return (str == Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(str)));
        }

        /// <summary>
        /// Создает boolen-значение с указанной вероятностью true.
        /// </summary>
        /// <param name="probability">Указанная вероятность.</param>
        public static bool GetBoolWithProbability(float probability)
        {
            var rand = _random.NextDouble();
            return (rand <= probability);
        }
        
        /// <summary>
        /// Все споецсимволы
        /// </summary>
        private static readonly char[] DeniedChars =
        {
            '<','>',':','"','/','\\','|','?', '*'
        };
        
        /// <summary>
        /// Проверка на то, что строка не содержит недопустимых символов.
        /// </summary>
        public static bool IsAllowedName(string str)
        {
            bool result = true;
            foreach (var deniedChar in DeniedChars)
            {
                if (str.Contains(deniedChar))
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Взять случайный елемент.
        /// </summary>
        public static T GetRandomItem<T>(this IEnumerable<T> items)
        {
            return GetRandomItem(items, _random);
        }

        /// <summary>
        /// Взять случайный елемент.
        /// </summary>
        public static T GetRandomItem<T>(this IEnumerable<T> items, System.Random rnd)
        {
            if (items == null || items.Count() == 0)
            {
                throw new ArgumentNullException("items", "List is empty");
            }
            return items.ElementAt(rnd.Next(0, items.Count()));
        }

        /// <summary>
        /// Ограничение абсолютного угла.
        /// </summary>
        public static float ClampAngle(float angle, float limit)
        {
            if (angle > 180)
            {
                var check = 360 - angle;

                if (check > limit)
                {
                    angle = 360 - limit;
                }
                else
                {
                    return angle;
                }
            }

            if (angle < 180)
            {
                if (angle > limit && angle < 360 - limit)
                {
                    angle = limit;
                }
                else
                {
                    return angle;
                }
            }

            return angle;
        }

        /// <summary>
        /// Повторяет значения из массива
        /// </summary>
        /// <param name="val">требуемый индекс</param>
        /// <param name="max">количество элементов в массиве</param>
        public static long RepeatIndex(long val, long max)
        {
            if (max < 1)
            {
                return 0;
            }
            while (val < 0)
            {
                val += max;
            }
            while (val >= max)
            {
                val -= max;
            }
            return val;
        }

        /// <summary>
        /// Свойство удвоенного расстояния между элементами.
        /// </summary>
        public static float BigMargin
        {
            get
            {
                return SmallMargin * 2f;
            }
        }

        /// <summary>
        /// Свойство получения расстояния между элементами.
        /// </summary>
        public static float SmallMargin
        {
            get
            {
                return NGUIScreenResolution.x * 0.00625f;
            }
        }
  }
}
