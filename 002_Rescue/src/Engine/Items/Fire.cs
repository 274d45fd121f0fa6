/*
 * A triggered fire object whose Radius follows its FireRatio: None gives 0, Low 5, Medium 15 and
 * High 30. Its Tick does nothing.
 */
using System;
namespace Rescue.Engine.Items {
	public class Fire : AbstractTriggeredObject {

		public Fire(string name, Vector position, ITriggeredEngine engine, FireRatios fireRatio) : base(name, ObjectTypes.Fire, position, new Vector(1,1,1), new Vector(1,1,1), true, true, engine) { 
			this.FireRatio = fireRatio;
		}

		public override void Tick(){ }

		public const double LowRadius = 5.0;
		public const double MediumRadius = 15.0;
		public const double HighRadius = 30.0;

		public double Radius {
			get {
				switch(FireRatio) {
					case FireRatios.None : return 0.0;
					case FireRatios.Low : return LowRadius;
					case FireRatios.Medium : return MediumRadius;
					case FireRatios.High : return HighRadius;

					// Any FireRatios value outside the four cases above, such as one cast from an
					// arbitrary int, throws instead of yielding a radius.
					default : throw new Exception();
				}    
			}
		}
	}
}
