/*
 * Keeps a region as four PointLocation values for its left, right, top and bottom extremes. A new
 * rect starts with all four invalidated, SetRect replaces them with new PointLocation objects
 * built from its arguments, and the getters hand out the stored instances.
 */
namespace Brimeto.SCS900.DataModel.Scanning
{
    public class LocationRect
    {
        /// <summary>
        /// Initialised here so the default constructor's Invalidate call has objects to act on.
        /// </summary>
        protected PointLocation m_leftPoint = new PointLocation();
        protected PointLocation m_rightPoint = new PointLocation();
        protected PointLocation m_topPoint = new PointLocation();
        protected PointLocation m_bottomPoint = new PointLocation();

        public LocationRect()
        {
            Invalidate();
        }

        public LocationRect(LocationRect locRect)
        {
            // Reads the source's fields directly, so a null locRect throws NullReferenceException.
            SetRect(locRect.m_leftPoint,
                    locRect.m_rightPoint,
                    locRect.m_topPoint,
                    locRect.m_bottomPoint);
        }

        public void SetRect(PointLocation leftPoint,
                            PointLocation rightPoint,
                            PointLocation topPoint,
                            PointLocation bottomPoint)
        {
            // Assigns new instances, so points obtained earlier from the getters are no longer the
            // stored ones.
            m_leftPoint = new PointLocation(leftPoint);
            m_rightPoint = new PointLocation(rightPoint);
            m_topPoint = new PointLocation(topPoint);
            m_bottomPoint = new PointLocation(bottomPoint);
        }

        public void Invalidate()
        {
            m_leftPoint.Invalidate();
            m_rightPoint.Invalidate();
            m_topPoint.Invalidate();
            m_bottomPoint.Invalidate();
        }

        /// <summary>
        /// Returns the stored field itself; this method makes no copy.
        /// </summary>
        public PointLocation GetLeftPoint()
        {
            return m_leftPoint;
        }

        public PointLocation GetRightPoint()
        {
            return m_rightPoint;
        }

        public PointLocation GetTopPoint()
        {
            return m_topPoint;
        }

        public PointLocation GetBottomPoint()
        {
            return m_bottomPoint;
        }
    }
}
