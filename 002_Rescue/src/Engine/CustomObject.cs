/*
 * Models a game object with a name, ID, type, position, rotation, scale, visibility, physics flag,
 * owning room and a four-level fire intensity. IDs come from the shared static counter: the first
 * constructor takes the next value, while the ID-taking constructor and Clone reuse a given ID
 * without moving the counter, and EnforceIDTo pushes the counter past any forced ID. Fire
 * intensity changes one level per call through IncreaseFireRatio and DecreaseFireRatio, and
 * FireStateInObjectState maps it onto a run of ObjectStates values offset by a fixed index.
 */
using System;
using Irrlicht.Scene;
using Irrlicht.Core;
using Irrlicht.Video;
using System.Windows.Forms;
using Rescue.Engine.Map;

namespace Rescue.Engine
{
    public class CustomObject : IDisposable, IHasID, ICloneable
    {
        public enum ObjectTypes { Undefined, Tree, Door, Character, Officer, Maul, Rope, Bomb, Fire, PoliceOfficer, BombermanOfficer, FirefighterOfficer, PoliceLeader, BombermanLeader, FirefighterLeader, Facilitator, Civilian, Room, Dog, Vehicle }
        public enum FireRatios { None = 0, Low = 1, Medium = 2, High = 3 };
        /// <summary>
        /// Offset added to the fire level to get an ObjectStates value, so None (0) becomes 5 and
        /// High (3) becomes 8.
        /// </summary>
        private const int FireRatioStateStartIndex = 5;

        /// <summary>
        /// Shared by all instances and post-incremented, so the first auto-assigned ID is 1 and the
        /// counter then holds 2.
        /// </summary>
        public static int LastIDAssigned = 1;

        private string name;
        private int id;
        private ObjectTypes objectType;
        private Vector position;
        private Vector rotation;
        private Vector scale;
        private bool isVisible;
        private bool isPhysical;
        private Room room;
        private FireRatios fireRatio;
        /// <summary>
        /// When false, both fire-ratio methods return false and leave the level unchanged.
        /// </summary>
        private bool canBeFired = true;

        #region Properties
        public string Name
        {
            get { return this.name; }
            private set { this.name = value; }
        }
        
        public int ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public ObjectTypes ObjectType
        {
            get { return this.objectType; }
            protected set { this.objectType = value; }
        }
     
        public virtual Vector Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        public virtual Vector Rotation
        {
            get { return this.rotation; }
            set { this.rotation = value; }
        }

        public Vector Scale
        {
            get { return this.scale; }
            set { this.scale = value; }
        }

        public bool IsVisible
        {
            get { return this.isVisible; }
            set { this.isVisible = value; }
        }

        public bool IsPhysical
        {
            get { return this.isPhysical; }
            protected set { this.isPhysical = value; }
        }

        public Room Room
        {
            get { return this.room; }
            set { this.room = value; }
        }

        public FireRatios FireRatio
        {
            get { return this.fireRatio; }
            protected set { this.fireRatio = value; }
        }

        #endregion

        /// <summary>
        /// Takes the next ID from LastIDAssigned and advances it. Fire always starts at None.
        /// </summary>
        public CustomObject(string name, ObjectTypes objectType, Vector position, Vector direction, Vector scale, bool isVisible, bool isPhysical)
        {
            this.Position = position;
            this.Rotation = direction;
            this.Scale = scale;
            this.Name = name;
            this.ID = LastIDAssigned++;
            this.ObjectType = objectType;
            this.FireRatio = FireRatios.None;
            this.IsVisible = isVisible;
            this.IsPhysical = isPhysical;
        }

        /// <summary>
        /// Uses the given ID as is and leaves LastIDAssigned untouched, so the counter can later
        /// hand out the same ID unless EnforceIDTo is called.
        /// </summary>
        public CustomObject(string name, int ID, ObjectTypes objectType, Vector position, Vector direction, Vector scale, bool isVisible, bool isPhysical)
        {
            this.ID = ID;
            this.Position = position;
            this.Rotation = direction;
            this.Scale = scale;
            this.Name = name;
            this.ObjectType = objectType;
            this.FireRatio = FireRatios.None;
            this.IsVisible = isVisible;
            this.IsPhysical = isPhysical;
        }

        /// <summary>
        /// Keeps the counter above every forced ID: with the counter at 4, newID 10 moves it to 11,
        /// while newID 2 leaves it at 4.
        /// </summary>
        public void EnforceIDTo(int newID)
        {
            ID = newID;
            LastIDAssigned = Math.Max(LastIDAssigned, newID + 1);
        }

        public virtual void Dispose()
        {
        }

        #region ICloneable Members

        /// <summary>
        /// The copy keeps this object's ID, so two live objects share it. Its fire level is None
        /// because the constructor sets it, and Room is not passed on.
        /// </summary>
        public virtual object Clone()
        {
            return new CustomObject(this.Name, this.ID, this.ObjectType, this.Position, this.Rotation, this.Scale, this.IsVisible, this.IsPhysical);
        }

        #endregion

        public bool IsOnFire
        {
            get { return FireRatio != FireRatios.None; }
        }

        /// <summary>
        /// Returns true only when the level rose by one step. At High, or when canBeFired is false,
        /// it returns false. A FireRatio outside None..High, which the FireStateInObjectState
        /// setter can produce, throws.
        /// </summary>
        public bool IncreaseFireRatio()
        {
            if (canBeFired)
            {
                switch (FireRatio)
                {
                    case FireRatios.None:
                    case FireRatios.Low:
                    case FireRatios.Medium:
                        FireRatio++;
                        return true;
                    case FireRatios.High:
                        return false;
                    default:
                        throw new Exception();
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors IncreaseFireRatio: true only when the level drops one step. False at None or
        /// when canBeFired is false, and it throws for out-of-range values.
        /// </summary>
        public bool DecreaseFireRatio()
        {
            if (canBeFired)
            {
                switch (FireRatio)
                {
                    case FireRatios.Low:
                    case FireRatios.Medium:
                    case FireRatios.High:
                        FireRatio--;
                        return true;
                    case FireRatios.None:
                        return false;
                    default:
                        throw new Exception();
                }
            }
            return false;
        }

        /// <summary>
        /// True only for the four states the FireStateInObjectState getter can return. Other states
        /// would cast to a FireRatios value outside None..High.
        /// </summary>
        public static bool CanObjectStateCanBeConvertedToAFireState(ObjectStates newState)
        {
            switch (newState)
            {
                case ObjectStates.State5:
                case ObjectStates.State6:
                case ObjectStates.State7:
                case ObjectStates.State8:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Getter: Medium (2) + 5 gives ObjectStates 7. Setter: ObjectStates 8 − 5 gives High (3).
        /// The setter casts without checking the range.
        /// </summary>
        public ObjectStates FireStateInObjectState
        {
            get{return (ObjectStates)((int)FireRatio + FireRatioStateStartIndex);}
            set { FireRatio = (FireRatios)((int)value - FireRatioStateStartIndex);}
        }

    }
}
