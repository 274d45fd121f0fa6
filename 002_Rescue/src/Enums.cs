/*
 * Shared enumerations for user roles, ten generic object states and the Free and Walkthrough view
 * modes.
 */
namespace Rescue {
	public enum UserTypes { Undefined, Facilitator, Fireman, Bomberman, Policeman, Trainee }

	public enum ObjectStates { State0, State1, State2, State3, State4, State5, State6, State7, State8, State9 }

	public enum FViewMode { Free, Walkthrough }
}
