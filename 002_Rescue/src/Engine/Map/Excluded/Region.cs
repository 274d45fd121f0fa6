/*
 * A Room subclass for a rectangular map area that exposes a building list read-only; its
 * constructor just forwards both corners.
 */
using Rescue.Engine.Characters;
using System.Collections.Generic;

namespace Rescue.Engine.Map.Excluded
{
    public class Region : Room
    {
        private List<Building> buildings;
        public List<Building> Buildings
        {
            get { return buildings; }
        }

        public Region(Vector leftUpCorner, Vector rightDownCorner)
            : base(leftUpCorner, rightDownCorner)
        {
        }
    }
}
