/*
 * Holds the size of a regular grid laid over a rectangular extent: the extent, the X and Y cell
 * intervals, and the resulting cell count on each axis. Init computes each count from the extent
 * and interval, then stretches the extent so it spans a whole number of cells. The getters expose
 * the result, and the copy constructor duplicates another builder through them. Init checks
 * nothing; IsValid reports separately whether the extent and intervals are usable.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;

namespace Brimeto.SCS900.DataModel.Scanning
{
    public class MapGridTableBuilder
    {
        #region Properties
        protected NLExtents m_gridExtents;
        protected double    m_dGridXInterval;
        protected double    m_dGridYInterval;
        protected Int32     m_lXSize;
        protected Int32     m_lYSize;
        #endregion


        /// <summary>
        /// Counts the cells of the given interval needed to cover a length. It rounds up unless the
        /// quotient is a whole number within the zero-distance tolerance. Example: 10 / 3 = 3.33
        /// gives 4, and 9 / 3 = 3 gives 3. A quotient of zero or less gives 1.
        /// </summary>
        static private Int32 GetSize(double oValue, double oInterval)
        {
            double rSize = oValue / oInterval;

            if (rSize > 0)
            {
                Int32 iCeilingValue = (Int32)Math.Ceiling(rSize);
                Int32 iFloorValue   = (Int32)Math.Floor(rSize);

                if(NLMath.IsZeroDistance(rSize - iFloorValue))
                {
                    return iFloorValue;
                }
                else
                {
                    return iCeilingValue;
                }
            }
            else
            {
                return 1;
            }
        }


        public MapGridTableBuilder()
        {

        }


        public MapGridTableBuilder(MapGridTableBuilder builder)
        {
            m_gridExtents  = builder.GetExtents();
            m_dGridXInterval = builder.GetXInterval();
            m_dGridYInterval = builder.GetYInterval();
            m_lXSize = builder.GetXSize();
            m_lYSize = builder.GetYSize();
        }


        public bool Init(NLExtents gridExtents, double dGridXInterval, double dGridYInterval)
        {
            m_gridExtents = gridExtents;

            //New XInterval
            m_dGridXInterval = dGridXInterval;
            // The count uses the interval's magnitude, while the interval's sign decides which
            // edge stays fixed below.
            m_lXSize         = GetSize(m_gridExtents.Width,  Math.Abs(m_dGridXInterval));

            //XSize is changed.This may make the grid XInterval snap to Result Value. 
            if(m_dGridXInterval >= 0)
            {
                // A positive interval keeps Left and moves Right to a whole number of cells; a
                // negative one keeps Right and moves Left. Example: Left 0, Right 10, interval 3
                // gives 4 cells and Right 12. With interval -3, Left becomes 10 - 12 = -2.
                m_gridExtents.Right = m_gridExtents.Left + (m_lXSize * m_dGridXInterval);
            }
            else
            {
                m_gridExtents.Left = m_gridExtents.Right + (m_lXSize * m_dGridXInterval);
            }

            //New YInterval
            m_dGridYInterval = dGridYInterval;
            // The same rule applies on Y: a positive interval keeps Bottom and moves Top, and a
            // negative one keeps Top and moves Bottom.
            m_lYSize         = GetSize(m_gridExtents.Height, Math.Abs(m_dGridYInterval));

            //YSize is changed.This may make the grid YInterval snap to Result Value.        
            if(m_dGridYInterval >= 0)
            {
                m_gridExtents.Top = m_gridExtents.Bottom + (m_lYSize * m_dGridYInterval);
            }
            else
            {
                m_gridExtents.Bottom = m_gridExtents.Top + (m_lYSize * m_dGridYInterval);
            }

            return true;
        }

        /// <summary>
        /// Determines if the grid table is valid and useable.
        /// </summary>
        /// <returns>
        /// True if valid and operable, else false.
        /// </returns>
        public bool IsValid()
        {
            return (!m_gridExtents.IsEmpty() && !NLMath.IsZeroDistance(m_dGridXInterval) && !NLMath.IsZeroDistance(m_dGridYInterval));
        }


        public NLExtents GetExtents()
        {
            return m_gridExtents;
        }


        public double GetXInterval()
        {
            return m_dGridXInterval;
        }


        public double GetYInterval()
        {
            return m_dGridYInterval;
        }


        public Int32 GetXSize()
        {
            return m_lXSize;
        }


        public Int32 GetYSize()
        {
            return m_lYSize;
        }


        public Int32 GetTotalPos()
        {
            // The counts are not recomputed here, so the product reflects the last Init or copy.
            return m_lXSize * m_lYSize;
        }
    }
}
