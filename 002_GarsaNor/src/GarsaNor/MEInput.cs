/*
 * Wraps one input device (keyboard, gamepad or mouse, chosen by the MEInputType given at
 * construction) as a game component that polls only that device on each Update and keeps its
 * previous and current state. The Is…Down/Up queries read only the current snapshot. The
 * Check…Press/Release queries report a change between the last two updates. Queries for a device
 * other than the chosen one return false, except the thumbstick checks, which read the gamepad
 * fields whatever the type. Update must run exactly once per frame before the queries: a second
 * call in the same frame makes both snapshots equal and hides presses.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GarsaNor {
	public class MEInput : GameComponent {
		/// <summary>
		/// Selects a mouse button, because MouseState exposes each button as its own property
		/// rather than through a lookup.
		/// </summary>
		public enum MEInputMouseButton { Left, Middle, Right }
		//Constants
		static public PlayerIndex[] PlayerIndexList =  new PlayerIndex[] {PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four};
			
		//Member Variables
		private MEInputType type;
		/// <summary>
		/// Passed to Keyboard.GetState and GamePad.GetState; mouse polling ignores it. The
		/// two-argument constructor sets it to PlayerIndex.One.
		/// </summary>
		public  PlayerIndex    playerNum;
		/// <summary>
		/// Each pre/cur pair starts as a default struct, with no keys down and mouse buttons
		/// Released, so a key or button already held when the first Update runs is reported as a
		/// press on that frame.
		/// </summary>
		public  KeyboardState  preKeyboardState;
		public  KeyboardState  curKeyboardState;
		public  GamePadState   preGamePadState;
		public  GamePadState   curGamePadState;
		public  MouseState     preMouseState;
		public  MouseState     curMouseState;


		//Return Methods
		public MEInputType Type { get { return type; } }

		//Constructor
		public MEInput(Game game, MEInputType type) : base(game) {
			playerNum = PlayerIndex.One;
			this.type = type;
		}

		public MEInput(Game game, MEInputType type, PlayerIndex playerNum) : base(game) {
			this.playerNum = playerNum;
			this.type = type;
		}

		//Subroutines
		public override void Initialize() {
			base.Initialize();
		}
		/// <summary>
		/// Only the selected device's pair is refreshed, so the other pairs stay at their default
		/// values for the component's whole life.
		/// </summary>
		public override void Update(GameTime gameTime) {
			//Update Input States
			switch (type) { 
				case MEInputType.Keyboard:
					UpdateKeyboard(gameTime); 
				break;
				case MEInputType.GamePad:
					UpdateGamePad(gameTime); 
				break;
				case MEInputType.Mouse:
					UpdateMouse(gameTime); 
				break;
			}
			base.Update(gameTime);
		}
		public bool IsKeyDown(Keys key) {
			bool returnValue = false;
			if ((type == MEInputType.Keyboard) && (curKeyboardState.IsKeyDown(key))){ returnValue = true; }
			return returnValue;
		}
		public bool IsKeyUp(Keys key) {
			bool returnValue = false;
			if ( (type == MEInputType.Keyboard) && (curKeyboardState.IsKeyUp(key))){ returnValue = true; }
			return returnValue;
		}
		/// <summary>
		/// Tests only the current stick position on one axis: with negative set it is true when the
		/// value is at or below amount, otherwise at or above. amount is a raw axis value, not a
		/// magnitude, so a downward test needs a negative threshold: vertical, negative, amount
		/// -0.5 is true when Y is -0.7.
		/// </summary>
		public bool CheckThumbStickDown(bool LeftThumbstick, bool vertical, bool negative, float amount) {
			bool returnValue = false;
			Vector2 curThumbStickVec; Vector2 preThumbStickVec;
			GetThumbStick(LeftThumbstick, out curThumbStickVec, out preThumbStickVec);
			if (vertical) {
				if (negative) {
					if (curThumbStickVec.Y <= amount) { return true; }
				} else {
					if (curThumbStickVec.Y >= amount) { return true; }
				}
			} else {
				if (negative) {
					if (curThumbStickVec.X <= amount) { return true; }
				} else {
					if (curThumbStickVec.X >= amount) { return true; }
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Edge version of CheckThumbStickDown: true only on the update where the axis first
		/// reaches the threshold. For horizontal, positive, amount 0.5: previous X 0.3 and current
		/// X 0.6 gives true. On the next frame the previous X is 0.6, so it stays false until X
		/// drops below 0.5 again.
		/// </summary>
		public bool CheckThumbStickPress(bool LeftThumbstick, bool vertical, bool negative, float amount) {
			bool returnValue = false;
			Vector2 curThumbStickVec; Vector2 preThumbStickVec;
			GetThumbStick(LeftThumbstick, out curThumbStickVec, out preThumbStickVec);
			if (vertical) {
				if (negative) {
					if ((curThumbStickVec.Y <= amount) && (preThumbStickVec.Y > amount)) { return true; }
				} else {
					if ((curThumbStickVec.Y >= amount) && (preThumbStickVec.Y < amount)) { return true; }
				}
			} else {
				if (negative) {
					if ((curThumbStickVec.X <= amount) && (preThumbStickVec.X > amount)) { return true; }
				} else {
					if ((curThumbStickVec.X >= amount) && (preThumbStickVec.X < amount)) { return true; }
				}
			}
			return returnValue;
		}

		/// <summary>
		/// The flag picks the left or right stick, and both snapshots are returned so callers can
		/// test either the level or the edge.
		/// </summary>
		private void GetThumbStick(bool LeftThumbstick, out Vector2 curThumbStickVec, out Vector2 preThumbStickVec){
			if (LeftThumbstick) {
				curThumbStickVec = curGamePadState.ThumbSticks.Left;
				preThumbStickVec = preGamePadState.ThumbSticks.Left;
			} else {
				curThumbStickVec = curGamePadState.ThumbSticks.Right;
				preThumbStickVec = preGamePadState.ThumbSticks.Right;
			}
		}
		/// <summary>
		/// True for exactly one update per physical press: the key was up in the previous snapshot
		/// and is down in the current one.
		/// </summary>
		public bool CheckKeyPress(Keys key) {
			bool returnValue = false;
			if ((type == MEInputType.Keyboard) && (preKeyboardState.IsKeyUp(key)) && (curKeyboardState.IsKeyDown(key))) { returnValue = true; }
			return returnValue;
		}
		/// <summary>
		/// Mirror of CheckKeyPress: down before, up now.
		/// </summary>
		public bool CheckKeyRelease(Keys key) {
			bool returnValue = false;
			if ((type == MEInputType.Keyboard) && (preKeyboardState.IsKeyDown(key)) && (curKeyboardState.IsKeyUp(key))) { returnValue = true; }
			return returnValue;
		}

		/// <summary>
		/// Same edge test as CheckKeyPress, applied to gamepad buttons.
		/// </summary>
		public bool CheckGamePadPress(Buttons button) {
			bool returnValue = false;
			if ((type == MEInputType.GamePad) && (preGamePadState.IsButtonUp(button)) && (curGamePadState.IsButtonDown(button))) { returnValue = true; }
			return returnValue;
		}
		public bool CheckGamePadRelease(Buttons button) {
			bool returnValue = false;
			if ((type == MEInputType.GamePad) && (preGamePadState.IsButtonDown(button)) && (curGamePadState.IsButtonUp(button))) { returnValue = true; }
			return returnValue;
		}

		public bool IsGamePadButtonDown(Buttons button) {
			bool returnValue = false;
			if ((type == MEInputType.GamePad) && (curGamePadState.IsButtonDown(button))) { returnValue = true; }
			return returnValue;
		}

		public bool IsGamePadButtonUp(Buttons button) {
			bool returnValue = false;
			if ((type == MEInputType.GamePad) && (curGamePadState.IsButtonUp(button))) { returnValue = true; }
			return returnValue;
		}

		/// <summary>
		/// The switch maps the enum to the matching MouseState property; a press means Pressed now
		/// and Released in the previous snapshot.
		/// </summary>
		public bool CheckMousePress(MEInputMouseButton button) {
			bool returnValue = false;
			if (type == MEInputType.Mouse) {
				switch (button) {
					case (MEInputMouseButton.Left)  : if ((curMouseState.LeftButton    == ButtonState.Pressed) && (preMouseState.LeftButton    == ButtonState.Released)) {returnValue = true;} break;
					case (MEInputMouseButton.Middle): if ((curMouseState.MiddleButton  == ButtonState.Pressed) && (preMouseState.MiddleButton  == ButtonState.Released)) {returnValue = true;} break;
					case (MEInputMouseButton.Right) : if ((curMouseState.RightButton   == ButtonState.Pressed) && (preMouseState.RightButton   == ButtonState.Released)) {returnValue = true;} break;
				} 
			}
			return returnValue;
		}

		public bool CheckMouseRelease(MEInputMouseButton button) {
			bool returnValue = false;
			if (type == MEInputType.Mouse) {
				switch (button) {
					case (MEInputMouseButton.Left)  : if ((curMouseState.LeftButton    == ButtonState.Released) && (preMouseState.LeftButton    == ButtonState.Pressed)) {returnValue = true;} break;
					case (MEInputMouseButton.Middle): if ((curMouseState.MiddleButton  == ButtonState.Released) && (preMouseState.MiddleButton  == ButtonState.Pressed)) {returnValue = true;} break;
					case (MEInputMouseButton.Right) : if ((curMouseState.RightButton   == ButtonState.Released) && (preMouseState.RightButton   == ButtonState.Pressed)) {returnValue = true;} break;
				}
			}
			return returnValue;
		}

		public bool IsMouseButtonDown(MEInputMouseButton button) {
			bool returnValue = false;
			if (type == MEInputType.Mouse) {
				switch (button) {
					case (MEInputMouseButton.Left)  : if (curMouseState.LeftButton    == ButtonState.Pressed) {returnValue = true;} break;
					case (MEInputMouseButton.Middle): if (curMouseState.MiddleButton  == ButtonState.Pressed) {returnValue = true;} break;
					case (MEInputMouseButton.Right) : if (curMouseState.RightButton   == ButtonState.Pressed) {returnValue = true;} break;
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Copying current to previous before polling is what makes edge detection work. Reversing
		/// the two lines would leave both snapshots equal, so no press or release would ever be
		/// seen. Overrides must keep this order.
		/// </summary>
		public virtual void UpdateKeyboard(GameTime gameTime){
			preKeyboardState = curKeyboardState;
			curKeyboardState = Keyboard.GetState(playerNum);
		}
		public virtual void UpdateGamePad(GameTime gameTime){
			preGamePadState = curGamePadState;
			curGamePadState = GamePad.GetState(playerNum);
		}
		public virtual void UpdateMouse(GameTime gameTime){
			preMouseState = curMouseState;
			curMouseState = Mouse.GetState();
		}
		
	}
}
