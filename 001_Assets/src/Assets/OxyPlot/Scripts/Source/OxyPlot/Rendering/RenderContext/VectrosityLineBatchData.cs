/*
 * Bundles a Vectrosity VectorLine and its RectTransform with lists of points, colours and widths,
 * kept together as one line batch entry.
 */
using System.Collections.Generic;

using UnityEngine;
using Vectrosity;

namespace Assets.OxyPlot.Scripts.Source.OxyPlot.Rendering.RenderContext
{
    public struct VectrosityLineBatchData
    {
        public VectorLine Line;
        public RectTransform Rect;
        public List<Vector2> Points;
        public List<Color32> Colours;
        public List<float> Widths;
    }
}
