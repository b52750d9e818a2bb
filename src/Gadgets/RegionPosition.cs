using System;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// This class holds the screen co-ordinates of a region
    /// </summary>
    public class RegionPosition
    {
        #region Public Variables
        /// <summary>
        /// This variable holds the LeftTopX coordinate of the client
        /// </summary>
        public int LeftTopX
        {
            get
            {
                return this.m_LeftTopX;
            }
            set
            {
                // Setters store any value as given. Nothing keeps the left-top corner above and to
                // the left of the right-bottom one.
                this.m_LeftTopX = value;
            }
        }

        /// <summary>
        /// This variable holds the LeftTopY coordinate of the client
        /// </summary>
        public int LeftTopY
        {
            get
            {
                return this.m_LeftTopY;
            }
            set
            {
                this.m_LeftTopY = value;
            }
        }

        /// <summary>
        /// This variable holds the RightBottomX coordinate of the client
        /// </summary>
        public int RightBottomX
        {
            get
            {
                return this.m_RightBottomX;
            }
            set
            {
                this.m_RightBottomX = value;
            }
        }

        /// <summary>
        /// This variable holds th RightBottomY coordinate of the client
        /// </summary>
        public int RightBottomY
        {
            get
            {
                return this.m_RightBottomY;
            }
            set
            {
                this.m_RightBottomY = value;
            }
        }
        #endregion

        #region Private Variable
        /// <summary>
        /// This variable hold the LeftTopX pixels co-ordinates of the region indicator position on
        /// the screen
        /// </summary>
        private int m_LeftTopX = -1;

        /// <summary>
        /// This variable hold the LeftTopY pixels co-ordinates of the region indicator position on 
        /// the screen
        /// </summary>
        private int m_LeftTopY = -1;

        /// <summary>
        /// This variable hold the RightBottomX pixels co-ordinates of the region indicator position 
        /// on the screen
        /// </summary>
        private int m_RightBottomX = -1;

        /// <summary>
        /// This variable hold the RightBottomY pixels co-ordinates of the region indicator position 
        /// on the screen
        /// </summary>
        private int m_RightBottomY = -1;
        #endregion

        /// <summary>
        /// Creates a region from its left top and right bottom co-ordinates.
        /// </summary>
        public RegionPosition(int topX, int topY, int bottomX, int bottomY)
        {
            // This is the only constructor, so every instance takes all four coordinates from its
            // arguments and the -1 field defaults are always overwritten. topX and topY form the
            // left-top corner, and bottomX and bottomY the right-bottom. No ordering between them
            // is checked.
            try
            {
                m_LeftTopX = topX;
                m_LeftTopY = topY;
                m_RightBottomX = bottomX;
                m_RightBottomY = bottomY;
            }
            catch (Exception exc)
            {
                Telbeno.Lmo.Logger.AddInTrace.WriteException(exc);
            }
        }
    }
}
