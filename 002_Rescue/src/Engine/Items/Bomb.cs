/*
 * Models a bomb as a state machine that Tick advances: Active counts down, Exploding grows a blast
 * radius over a set duration, and Exploded is final. Detonation and each growth step are reported
 * to the shared ITriggeredEngine. Defuse can stop the countdown only while the bomb is still
 * Active.
 */
using System;

using Rescue.Engine.Map;

namespace Rescue.Engine.Items
{
    public class Bomb : AbstractTriggeredObject
    {
        #region Enumerations


        public enum BombStates { Undefined, Active, Defused, Exploding, Exploded };

        #endregion

        #region Variables

        /// <summary>
        /// Counts down by Timer.DeltaTime and keeps falling below zero during the explosion, so its
        /// negative value measures how far the blast has progressed.
        /// </summary>
        private Double explosionTime;            // time

        private Double explosionDuration;       // time

        private Double explosionEffectAreaRadius;
        /// <summary>
        /// Current blast radius: 0 at detonation, rising to explosionEffectAreaRadius.
        /// </summary>
        private Double explosionAreaRadius;
        private BombStates bombState;

        private Room room;

        #endregion

        #region Properties

        public Double ExplosionTime { get { return this.explosionTime; } set { this.explosionTime = value; } }

        public Double ExplosionDuration { get { return this.explosionDuration; } set { this.explosionDuration = value; } }

        public Double ExplosionEffectAreaRadius { get { return this.explosionEffectAreaRadius; } set { this.explosionEffectAreaRadius = value; } }

        public Double CurrentExplosionAreaRadius { get { return this.explosionAreaRadius; } private set { this.explosionAreaRadius = value; } }

        public BombStates BombState { get { return this.bombState; } set { this.bombState = value; } }

        public Room Room { get { return room; } set { room = value; } }

        #endregion

        #region Methods

        /// <summary>
        /// Runs once per engine tick. Only Active and Exploding change anything, Defused and
        /// Exploded stay as they are, and Undefined only logs an error.
        /// </summary>
        public override void Tick()
        {
            switch (this.BombState)
            {
                case BombStates.Active:
                    {
                        this.ExplosionTime -= Timer.DeltaTime;
                        // Detonation happens on the first tick the countdown drops below zero, so
                        // a bomb built with time 0 explodes on its first tick with positive
                        // DeltaTime.
                        if (this.ExplosionTime < 0.0)
                        {
                            this.BombState = BombStates.Exploding;
                            this.CurrentExplosionAreaRadius = 0.0;
                            this.engine.ExplodeBomb(this);
                        }
                        break;
                    }

                case BombStates.Exploding:
                    {
                        this.ExplosionTime -= Timer.DeltaTime;
                        if (this.ExplosionTime > -this.ExplosionDuration)
                        {
                            // The radius grows linearly with time past detonation: with
                            // ExplosionDuration 2 and effect radius 10, an ExplosionTime of -0.5
                            // gives 0.5 / 2 * 10 = 2.5.
                            this.CurrentExplosionAreaRadius = (-this.ExplosionTime / this.ExplosionDuration) * this.ExplosionEffectAreaRadius;
                            this.engine.ExplodingBomb(this);
                        }
                        else
                        {
                            // Once the time reaches -ExplosionDuration, the radius is pinned to
                            // its full value and ExplodingBomb is not called for this last tick.
                            this.CurrentExplosionAreaRadius = this.ExplosionEffectAreaRadius;
                            this.BombState = BombStates.Exploded;
                        }
                        break;
                    }

                case BombStates.Defused:
                    { break; }

                case BombStates.Exploded:
                    { break; }

                default:
                    {
                        this.LogError("undefined bomb state");
                        break;
                    }
            }
        }

        /// <summary>
        /// Converts by underlying number, so Active (1) becomes whatever ObjectStates member has
        /// value 1, and the setter maps back the same way.
        /// </summary>
        public ObjectStates BombStateInObjectState
        {
            get
            {
                return (ObjectStates)this.bombState;
            }
            set
            {
                this.bombState = (BombStates)value;
            }
        }


        /// <summary>
        /// Returns true only while the countdown is still running; when Exploding, Exploded or
        /// already Defused it changes nothing and returns false.
        /// </summary>
        public bool Defuse()
        {
            if (bombState == BombStates.Active)
            {
                this.bombState = BombStates.Defused;
                return true;
            }
            else
                return false;
        }




        #endregion

        #region Constructors

            /// <summary>
            /// Active is set only after the base constructor has already registered the bomb with
            /// the engine.
            /// </summary>
            public Bomb(String name, Vector position, Vector direction, Vector scale,
                ITriggeredEngine engine, Double explosionTime, Double explosionDuration, Double explosionEffectAreaRadius)
            : base(name, CustomObject.ObjectTypes.Bomb, position, direction, scale, true, true, engine)
        {
            this.ExplosionTime = explosionTime;
            this.ExplosionDuration = explosionDuration;
            this.ExplosionEffectAreaRadius = explosionEffectAreaRadius;
            this.BombState = BombStates.Active;
        }

        #endregion
    }
}
