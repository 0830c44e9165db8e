using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Utility
{
    public class StatisticsUtility
    {
        /// <summary>
        /// Gets the greatest number from a list of values.
        /// </summary>
        /// <param name="numbers">The list of numbers.</param>
        /// <returns>The greatest value.</returns>
        public static double GetMax(double[] numbers)
        {
            return numbers.Max();
        }


        /// <summary>
        /// Gets the greatest number from a list of values.
        /// </summary>
        /// <param name="numbers">The list of numbers.</param>
        /// <returns>The greatest value.</returns>
        public static float GetMax(float[] numbers)
        {
            return numbers.Max();
        }


        /// <summary>
        /// Gets the greatest number from a list of values.
        /// </summary>
        /// <param name="numbers">The list of numbers.</param>
        /// <returns>The greatest value.</returns>
        public static int GetMax(int[] numbers)
        {
            return numbers.Max();
        }

        /// <summary>
        /// Gets the greatest number from a list of values.
        /// </summary>
        /// <param name="numbers">The list of numbers.</param>
        /// <returns>The greatest value.</returns>
        public static T GetMax<T>(T[] numbers)
        {
            // Enumerable.Max throws on an empty array of a value type. The other GetMax and GetMin
            // overloads behave the same way.
            return numbers.Max();


        }

        /// <summary>
        /// Gets the minimum number from a list of values.
        /// </summary>
        /// <param name="numbers">An array of double values</param>
        /// <returns>The minimum double</returns>
        public static double GetMin(double[] numbers)
        {
            return numbers.Min();
        }

        /// <summary>
        /// Throws on an empty sequence, unlike the float and int overloads, which return 0.
        /// </summary>
        public static double GetAverage(IEnumerable<double> source)
        {
            return source.Average();
        }

        public static float GetAverage(float[] source)
        {
            var count = source.Count();
            if (count == 0)
            {
                return 0f;
            }

            float total = 0f;
            for (int i = 0; i < count; i++)
            {
                total += source.ElementAt(i);
            }
            return (total / count);
        }

        public static int GetAverage(int[] source)
        {
            var count = source.Count();
            if (count == 0)
            {
                return 0;
            }

            float total = 0;
            for (int i = 0; i < count; i++)
            {
                total += source.ElementAt(i);
            }
            // The total is summed as a float, so large int totals lose precision. The cast to int
            // happens before the division, so the result is truncated, for example 7 / 2 = 3.
            return (int)total / count;
        }

        public static double GetMedian<T>(IEnumerable<T> source)
        {
            // Nulls are dropped only when T is a Nullable value type.
            if (Nullable.GetUnderlyingType(typeof(T)) != null)
                source = source.Where(x => x != null);

            int count = source.Count();
            if (count == 0)
            {
                return 0;
            }

            // The sort is deferred, so each ElementAt below re-sorts the source.
            source = source.OrderBy(n => n);

            int midpoint = count / 2;
            // With an even count the median is the mean of the two middle values, so {1,2,3,4}
            // gives 2.5.
            if (count % 2 == 0)
                return (Convert.ToDouble(source.ElementAt(midpoint - 1)) + Convert.ToDouble(source.ElementAt(midpoint))) / 2.0;
            else
                return Convert.ToDouble(source.ElementAt(midpoint));
        }
        public static double GetSum(double[] source)
        {

            return source.Sum();
        }

        public static float GetSum(float[] source)
        {

            return source.Sum();
        }

        public static int GetSum(int[] source)
        {

            return source.Sum();
        }

        /// <summary>
        /// On a tie, this returns the value that appears first in the source. It throws on an empty
        /// array because Max has no elements to compare.
        /// </summary>
        public static double GetMode(double[] source)
        {
            var groups = source.GroupBy(v => v);
            int maxCount = groups.Max(g => g.Count());
            var mode = groups.First(g => g.Count() == maxCount).Key;
            return Convert.ToDouble(mode);
        }

        public static float GetMode(float[] source)
        {
            var groups = source.GroupBy(v => v);
            int maxCount = groups.Max(g => g.Count());
            var mode = groups.First(g => g.Count() == maxCount).Key;
            return mode;
        }

        public static int GetMode(int[] source)
        {
            var groups = source.GroupBy(v => v);
            int maxCount = groups.Max(g => g.Count());
            var mode = groups.First(g => g.Count() == maxCount).Key;
            return mode;
        }

        public static string GetStringMode(string[] source)
        {
            var groups = source.GroupBy(v => v);
            int maxCount = groups.Max(g => g.Count());
            var mode = groups.First(g => g.Count() == maxCount).Key;
            return mode;
        }

        public static string GetCountDistinct(string[] source)
        {
            var groups = source.GroupBy(v => v);
            return groups.Count().ToString();
        }

        public static long GetCountDistinct(long[] source)
        {
            var groups = source.GroupBy(v => v);
            return groups.Count();
        }

        public static long GetCount(long[] source)
        {
            return source.Length;
        }
        public static string GetCount(string[] source)
        {

            return source.Length.ToString();
        }


    }



}
