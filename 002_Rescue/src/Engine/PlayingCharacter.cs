/*
 * Describes one player: the constructor fixes ID and name through private setters, while any
 * caller can still change the user type, ready flag and leader after creation.
 */
using Rescue.Engine.Characters.Leaders;

namespace Rescue.Engine
{
    public class PlayingCharacter : IHasID
        
    {
        private int id;
        private string name;
        private UserTypes userType;
        /// <summary>
        /// The constructor does not set this, so it starts false.
        /// </summary>
        private bool isReady;
        /// <summary>
        /// Starts null until a leader is assigned through Character.
        /// </summary>
        private AbstractLeader character;
        public int ID
        {
            get { return id; }
            private set { id = value; }
        }
        public string Name
        {
            get { return name; }
            private set { name = value; }
        }
        public UserTypes UserType
        {
            get { return userType; }
            set { userType = value; }
        }
        
        public bool IsReady
        {
            get { return isReady; }
            set { isReady = value; }
        }
        public AbstractLeader Character
        {
            get { return character; }
            set { character = value; }
        }
        public PlayingCharacter(int id, string name, UserTypes userType)
        {
            Name = name;
            ID = id;
            UserType = userType;

        }
    }
}
