/*
 * Holds a rectangular map area as two corner vectors that are set at construction and exposed
 * read-only. No order between the two corners is checked.
 */
namespace Rescue.Engine.Map.Excluded
{
    abstract public class RectangleMapSection
    {
        private Vector leftUpCorner;
        private Vector rightDownCorner;

        protected RectangleMapSection(Vector leftUpCorner, Vector rightDownCorner)
        {
            this.leftUpCorner = leftUpCorner;
            this.rightDownCorner = rightDownCorner;
        }

        public Vector LeftUpCorner
        {
            get { return leftUpCorner; }
        }

        public Vector RightDownCorner
        {
            get { return rightDownCorner; }
        }
    }
}
