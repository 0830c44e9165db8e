/*
 * Thins a point list for plotting and converts it to OxyPlot points. When thinned, the result
 * holds exactly threshold points in their original order. The converter lazily maps each Vector2's
 * x and y to a DataPoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OxyPlot;
using UnityEngine;

namespace Assets.Scripts.Graph.Helpers
{
    public static class PointListExtensions
    {
        /// <summary>
        /// Largest-Triangle-Three-Buckets downsampling: keeps the first and last points and, from
        /// each of threshold - 2 buckets between them, the point making the largest triangle with
        /// the point kept before it and the next bucket's average. Lists no longer than threshold
        /// come back unchanged.
        /// </summary>
        public static List<Vector2> LargestTriangleThreeBuckets(this List<Vector2> points, int threshold)
        {
            // Below 3 there is no room for buckets between the endpoints. The input list itself
            // comes back, not a copy.
            if (threshold < 3 || points.Count <= threshold)
                return points;

            var sampled = new List<Vector2>(threshold) { points[0] };
            // Buckets span the inner points. With 102 points and threshold 12, bucketSize is 10,
            // so bucket 0 covers indices 1-10 and bucket 9 covers 91-100, leaving 101 for the last
            // point.
            double bucketSize = (double) (points.Count - 2) / (threshold - 2);
            int kept = 0;

            for (int bucket = 0; bucket < threshold - 2; bucket++)
            {
                int start = (int) Math.Floor(bucket * bucketSize) + 1;
                int end = (int) Math.Floor((bucket + 1) * bucketSize) + 1;
                int nextStart = end;
                // For the final bucket this range is just the last point, so the average is that
                // point.
                int nextEnd = Math.Min((int) Math.Floor((bucket + 2) * bucketSize) + 1, points.Count);

                double avgX = 0, avgY = 0;
                for (int i = nextStart; i < nextEnd; i++)
                {
                    avgX += points[i].x;
                    avgY += points[i].y;
                }
                int nextCount = Math.Max(nextEnd - nextStart, 1);
                avgX /= nextCount;
                avgY /= nextCount;

                var a = points[kept];
                // Starting below 0 means a candidate is always chosen, even when all areas are 0
                // for collinear points.
                double maxArea = -1;
                int chosen = start;
                for (int i = start; i < end; i++)
                {
                    // Twice the triangle's area, from the cross product; the factor of one half
                    // doesn't change which point is largest.
                    double area = Math.Abs((a.x - avgX) * (points[i].y - a.y) - (a.x - points[i].x) * (avgY - a.y));
                    if (area > maxArea)
                    {
                        maxArea = area;
                        chosen = i;
                    }
                }

                sampled.Add(points[chosen]);
                // The chosen point becomes vertex a for the next bucket.
                kept = chosen;
            }

            sampled.Add(points[points.Count - 1]);
            return sampled;
        }

        public static IEnumerable<DataPoint> Vector2ToDataPoint(this IEnumerable<Vector2> points)
        {
            return points.Select(p => new DataPoint(p.x, p.y));
        }
    }
}
