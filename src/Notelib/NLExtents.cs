using System;

namespace Brimeto.Notelib
{
    /// <summary>
    /// A plan rectangle (x to the right, y up). A new one is empty: it has no bounds, holds
    /// everything, and the first point added replaces that unbounded start.
    /// </summary>
    public class NLExtents
    {
        public double m_dLeft;
        public double m_dRight;
        public double m_dTop;
        public double m_dBottom;

        public NLExtents()
        {
            Empty();
        }

        public NLExtents(double top, double bottom, double left, double right)
        {
            m_dTop = top;
            m_dBottom = bottom;
            m_dLeft = left;
            m_dRight = right;
        }

        public double Left { get { return m_dLeft; } set { m_dLeft = value; } }

        public double Right { get { return m_dRight; } set { m_dRight = value; } }

        public double Top { get { return m_dTop; } set { m_dTop = value; } }

        public double Bottom { get { return m_dBottom; } set { m_dBottom = value; } }

        public double Width { get { return m_dRight - m_dLeft; } }

        public double Height { get { return m_dTop - m_dBottom; } }

        /// <summary>The lower left corner.</summary>
        public NLLocation Location()
        {
            return new NLLocation(m_dLeft, m_dBottom);
        }

        /// <summary>True while no point has bounded the extents.</summary>
        public bool IsEmpty()
        {
            return m_dLeft == double.MinValue && m_dRight == double.MaxValue;
        }

        /// <summary>Makes the extents empty again: unbounded.</summary>
        public void Empty()
        {
            m_dLeft = m_dBottom = double.MinValue;
            m_dRight = m_dTop = double.MaxValue;
        }

        /// <summary>Grows the extents to hold the point; the first point sets the box.</summary>
        public void AddPoint(NLLocation location)
        {
            if (IsEmpty())
            {
                m_dLeft = m_dRight = location.x;
                m_dBottom = m_dTop = location.y;
                return;
            }
            m_dLeft = Math.Min(m_dLeft, location.x);
            m_dRight = Math.Max(m_dRight, location.x);
            m_dBottom = Math.Min(m_dBottom, location.y);
            m_dTop = Math.Max(m_dTop, location.y);
        }

        /// <summary>Widens the extents by dx on the left and right, and by dy at the top and bottom.</summary>
        public void InflateExtents(double dx, double dy)
        {
            m_dLeft -= dx;
            m_dRight += dx;
            m_dBottom -= dy;
            m_dTop += dy;
        }

        public bool IsPointWithinExtents(NLLocation location)
        {
            return location.x >= m_dLeft && location.x <= m_dRight && location.y >= m_dBottom && location.y <= m_dTop;
        }

        public bool Contains(NLLocation location)
        {
            return IsPointWithinExtents(location);
        }
    }
}
