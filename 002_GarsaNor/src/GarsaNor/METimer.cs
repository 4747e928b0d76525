/*
 * Counts elapsed game seconds up to Length while running. When Length is reached it either starts
 * another period, decrementing loopCount and invoking LoopEvent, or stops at Length and invokes
 * EndEvent. A new timer is stopped; Start, Resume, Reset, Finish and Pause drive it between
 * updates.
 */
using System;
using Microsoft.Xna.Framework;

namespace GarsaNor {
	public class METimer : GameComponent {
		//Nested Type(s)
		public delegate void METimerEvent(Object sender);

		//Member Variables
		private float        length;
		private METimerEvent endEvent;
		private METimerEvent loopEvent;
		private bool         isRunning;
		public event EventHandler Disposed;
		/// <summary>
		/// Number of extra periods after the first. A value of 2 runs three periods, with two
		/// LoopEvent calls and then one EndEvent. A negative value moves away from zero and keeps
		/// looping.
		/// </summary>
		public  int          loopCount;
		public  float        currentTime;
		//Return Methods
		public METimerEvent EndEvent  { get { return endEvent; }  set { if (value != null) { endEvent = new METimerEvent(value.Invoke);  } else { endEvent = null; }   } }
		/// <summary>
		/// Both setters wrap the given delegate in a new one bound to its Invoke, so the getter
		/// returns that wrapper, not the assigned instance; null clears the event.
		/// </summary>
		public METimerEvent LoopEvent { get { return loopEvent; } set { if (value != null) { loopEvent = new METimerEvent(value.Invoke); } else { loopEvent = null; }  } }
		/// <summary>
		/// The setter stores the absolute value, but the constructor stores length as given.
		/// </summary>
		public float        Length    { get { return length;    } set { length = Math.Abs(value); } }
		public bool         IsRunning { get { return isRunning; } }
		/// <summary>
		/// Ranges from 0 to 1 while the timer counts; NaN when length is zero or negative.
		/// </summary>
		public float        Percent   { get { if (length > 0) {return currentTime/length;} else {return float.NaN;} } }

		//Constructors
		public METimer(float length, int loopCount, Game game)
			: base(game) {
			this.length = length;
			this.loopCount = loopCount;
		}

		//Subroutines
		public void Start()                                              { currentTime = 0.0f;                                                               isRunning = true;   }
		public void Resume()                                             { isRunning = true;                                                                             }
		public void Reset(bool play)                                     { currentTime = 0.0f;                                                               isRunning = play;   }
		/// <summary>
		/// With play true, the next update pushes currentTime past length, so the loop or end
		/// handling runs then.
		/// </summary>
		public void Finish(bool play)                                    { currentTime = length;                                                             isRunning = play;   }
		public void Pause()                                              { isRunning = false;                                                                            }
		public override void Initialize() { base.Initialize(); }

		public virtual void updateTimer(GameTime gameTime) {
			if (isRunning) {
				// Adds real elapsed seconds, so timing follows game time rather than frame count.
				currentTime = currentTime + (float)gameTime.ElapsedGameTime.TotalSeconds;
				if (currentTime >= length) {
					if (loopCount != 0) {
						loopCount = loopCount-1;
						//Play loop event
						if (loopEvent != null) { loopEvent(this); }
						// Any overshoot is dropped: with length 1 and currentTime 1.02, the 0.02
						// is lost, and one update completes at most one period.
						currentTime = 0.0f;
					} else {
						// Clamped so Percent reads exactly 1 after finishing.
						currentTime = length;
						isRunning = false;
						//Play finished event
						if (endEvent != null) { endEvent(this); }
					}
				}
			}
		}
		public override void Update(GameTime gameTime) {
			updateTimer(gameTime);
			base.Update(gameTime);
		}
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			// Raised after base disposal, with this timer as sender.
			if (Disposed != null) { Disposed(this, EventArgs.Empty); }
		}
	}
}
