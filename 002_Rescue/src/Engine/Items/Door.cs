using System;

namespace Rescue.Engine.Items
{
    /// <summary>
    /// Stands for in-game doors
    /// </summary>
    public class Door : CustomObject
    {
        #region Supplementary Stuff
        /// <summary>
        /// Types of door. 
        /// <para>Normal doors can be opened with actions such as pressing, using the time of opening.</para>
        /// <para>Semi-Broken doors need a squad to break them on the way. They have long opening times.</para>
        /// <para>Fully broken doors are impenetrable and blocks the way completely if they are close.</para>
        /// </summary>
        public enum DoorTypes
        {
            /// <summary>
            /// Normal and Breakable doors can be forced open by a squad. Destructable doors cannot
            /// be, despite what the summary above describes.
            /// </summary>
            Normal, Breakable, Destructable
        }

        /// <summary>
        /// States of doors
        /// </summary>
        public enum DoorStates
        {
            Closed, Open
        }
        #endregion

        #region Properties

        private DoorTypes _doorType;
        public DoorTypes DoorType
        {
            get
            {
                return _doorType;
            }
            set
            {
                _doorType = value;
            }
        }

        private DoorStates _doorState;
        public DoorStates DoorState
        {
            get
            {
                return _doorState;
            }
            set
            {
                _doorState = value;
            }
        }

        public ObjectStates DoorStateInObjectState
        {
            get
            {
                // Casts by numeric value, so Closed maps to ObjectStates value 0 and Open to 1.
                // Changing the order of DoorStates or ObjectStates changes this mapping.
                return (ObjectStates)this.DoorState;
            }
            set
            {
                this.DoorState = (DoorStates)value;
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a new door
        /// </summary>
        /// <param name="name">Name of the door</param>
        /// <param name="position">Position of the door</param>
        /// <param name="direction">Direction of the door</param>
        /// <param name="scale">Scale of the door</param>
        public Door(string name, Vector position, Vector direction, Vector scale)
            : base(name, ObjectTypes.Door, position, direction, scale, true, true)
        {
            // A door created with this constructor starts as a closed Normal door.
            DoorType = DoorTypes.Normal;
            DoorState = DoorStates.Closed;
        }

        
        /// <summary>
        /// Constructs a new door
        /// </summary>
        /// <param name="name">Name of the door</param>
        /// <param name="position">Position of the door</param>
        /// <param name="direction">Direction of the door</param>
        /// <param name="scale">Scale of the door</param>
        /// <param name="doorType">Type of the door</param>
        /// <param name="doorState">Initial state of the door</param>
        public Door(string name, Vector position, Vector direction, Vector scale, DoorTypes doorType, DoorStates doorState)
            : base(name, ObjectTypes.Door, position, direction, scale, true, true)
        {
            this.DoorType = doorType;
            this.DoorState = doorState;
        }
        #endregion
    }
}
