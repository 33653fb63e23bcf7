using UnityEngine;
using System.Collections.Generic;
using System;

public class StateMachine {		//simple class to encapsulate state, so we can change an object's state without explicity changing the class it's running
	#region Variables
	public State currentState = null;						//the current state the stateMachine is running. Must be a child of State class
	
	internal Dictionary<Type, State> precachedStates = new Dictionary<Type, State>();	//this isn't really utilized, but can save memory and garbage collection by creating a stable of object

	#endregion

	/// <summary>
	/// GOES IN START
	/// starts the object's state machine
	/// </summary>
	/// <param name="startingState">Starting state.</param>
	public void StartStateMachine (State startingState) {	//starts the state machine. Only ever call in the Start() function, or else you'll have problems exiting and starting states
		// A null startingState throws here, and every later Update, FixedUpdate or GoToState
		// assumes currentState is set.
		currentState = startingState;			//set the current state to the starting state
		// Null marks that there is no previous state, so Enter overrides must accept a null
		// comingFrom.
		currentState.Enter (null);				//enter the current state
	}
	
	/// <summary>
	/// GOES IN UPDATE
	/// runs the state machine on update
	/// </summary>
	public void Update () {
		currentState.Update();			//Run the current states update function
	}

	public void FixedUpdate () {
		currentState.FixedUpdate();
	}
	
	/// <summary>
	/// changes the current state to a different state
	/// </summary>
	/// <param name="goingTo">Going to.</param>

	public void GoToState (State goingTo) {
		// Exit runs before Enter and the swap happens last, so each side sees the other while
		// currentState still points at the old state.
		currentState.Exit(goingTo);		//run the current state's exit function and set the passed in state as the new state
		goingTo.Enter(currentState);	//enter the new state
		currentState = goingTo;			//change the state to the passed in state
	}
	
	/// <summary>
	/// States are reused only if someone has put them in precachedStates; this method never adds to
	/// it, so each call without a cached entry creates a new instance.
	/// </summary>
	public T GetState<T>() where T: State, new() {		//function to get a new state. Preferable to create the states at the start so there isn't any expensive instantiating or garbage collection at runtime
		State pre = null;	//set up a null state
		if(!precachedStates.TryGetValue (typeof (T), out pre)) {	//if the state doesn't exist in the pre-cached states, instantiate it.
			pre = new T();
		}
		// Initialize runs on cached states too, rebinding them to this machine each time they are
		// fetched.
		pre.Initialize(this);		//run the state's initialization function, giving it this state machine
		return (T)pre;				//and return the state
	}
}

public class State {	//child class of state machine, this provides default enter and exit functions that help with bidirectional changing states

	#region Variables
	protected StateMachine stateMachine;	//the state machine that holds this state
	#endregion
	
	public virtual void Initialize (StateMachine _stateMachine) {
		stateMachine = _stateMachine;			//when the state is run by the object, set this object's stateMachine to the holding stateMachine, so it can be accessed by the newState
	}

	public void ClearStateMachine () {
		// Only drops this state's reference; the machine's own currentState and cache still hold
		// the state.
		stateMachine = null;					//gets rid of the refference to the state machine, allowing this object to be garbage collected (Most states won't need this, but it is important for timers, in case some are still running when the object is destroyed)
	}

	public virtual void Enter (State comingFrom) {
		//a default Enter function, to avoid having to create new ones in states that don't need any special information when entering a function
	}
	
	public virtual void Exit (State goingTo) {
		//a default Exit function, to avoid having to create new ones in states that don't need any special information when exiting the function
	}
	
	public virtual void Update () {
		//a default Update function, to avoid having to create new ones in states that don't need any special per-frame behaviour
	}

	public virtual void FixedUpdate () {
		//a default FixedUpdate function, to avoid having to create new ones in states that don't need any special physics-step behaviour
	}

}
