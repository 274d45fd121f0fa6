/*
 * Gives a rectangular map section two lists, one of environment objects and one of characters.
 * Derived classes can reach the lists directly, while other callers read them through getter-only
 * properties; the constructor passes both corners unchanged to RectangleMapSection.
 */
using Rescue.Engine.Characters;
using System;

namespace Rescue.Engine.Map.Excluded
{
    public class Room : RectangleMapSection
    {
        /// <summary>
        /// Protected rather than private, so derived sections such as Region can work on these
        /// lists directly.
        /// </summary>
        protected System.Collections.Generic.List<CustomObject> environmentObjects;

        protected System.Collections.Generic.List<AbstractCharacter> characters;

        /// <summary>
        /// Getter-only, so outside code cannot swap the list reference but can still change the
        /// list's contents.
        /// </summary>
        public System.Collections.Generic.List<CustomObject> EnvironmentObjects
        {
            get { return environmentObjects; }
        }

        public System.Collections.Generic.List<AbstractCharacter> Characters
        {
            get { return characters; }
        }

        public Room(Vector leftUpCorner, Vector rightDownCorner) : base(leftUpCorner, rightDownCorner)
        {
        }

        public void AddEnvironmentObject(CustomObject obje)
        {
            throw new System.Exception();
        }

        public void RemoveEnvironmentObject(CustomObject obje)
        {
            throw new System.Exception();
        }

        public void AddCharacter(AbstractCharacter character)
        {
            throw new System.Exception();
        }

        public void RemoveCharacter(AbstractCharacter character)
        {
            throw new System.Exception();
        }
    }
}
