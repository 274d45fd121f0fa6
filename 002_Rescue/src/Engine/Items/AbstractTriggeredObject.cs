/*
 * Base for ticking engine objects: it keeps its ITriggeredEngine and registers itself there,
 * leaving Tick to subclasses.
 */
using System;

using Rescue.Engine.Items;

namespace Rescue.Engine.Items
{
    public abstract class AbstractTriggeredObject : CustomObject, ITickable
    {
        #region Variables

        protected ITriggeredEngine engine;

        #endregion

        #region Methods

        public abstract void Tick();

        #endregion

        #region Constructors

        protected AbstractTriggeredObject(String name, ObjectTypes objectType, Vector position, Vector direction, Vector scale, Boolean isVisible, Boolean isPhysical, ITriggeredEngine engine)
            : base(name, objectType, position, direction, scale, isVisible, isPhysical)
        {
            this.engine = engine;
            // Registration runs before any derived constructor body, so the engine first sees the
            // object with default derived fields.
            engine.AddToTriggeredObjects(this);
        }

        #endregion
    }
}
