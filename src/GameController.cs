/*
 * Turns keyboard, mouse and gamepad input into game actions such as look rotation, movement,
 * attack strength, element choice, mass and heat steps, and menu navigation. UpdateControllers
 * caches each device's state once per frame, and every getter reads only those cached states, so
 * it must run before the getters. Most buttons are edge-triggered through a "released" latch flag:
 * a getter returns true once when the input goes down, then false until a later call sees every
 * mapped input up again. Mass and heat steps instead repeat while held, at most once per 100 ms,
 * timed by two stopwatches.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;

namespace ElementalGame
{
	public class GameController
	{
		/// <summary>
		/// Chooses which devices the getters read; PC_AND_XBOX reads both, and NONE matches no
		/// branch, so every getter returns its neutral value (false, zero or ElementalMode.NONE).
		/// </summary>
		public enum ControllerType
		{
			PC_ONLY = 0,
			XBOX_ONLY,
			PC_AND_XBOX,
			NONE
		}

		public enum AttackMode
		{
			ATTACK = 0,
			TERRAIN_MOD,
			NONE
		}

		/// <summary>
		/// GetElementModeSwitching returns NONE when no new press occurred; none of its key or
		/// button mappings produces FIRE_MODE.
		/// </summary>
		public enum ElementalMode
		{
			EARTH_MODE = 0, //0
			FIRE_MODE, //1
			WATER_MODE, //2
			WIND_MODE, //3
			NONE //4
		}

		/// <summary>
		/// Each latch is true while its input is considered released. A getter sets it false when
		/// it reports a press and sets it back to true only after seeing all of that action's
		/// inputs released, which blocks auto-repeat while a key is held.
		/// </summary>
		private bool modeSwitchInputReleased = true;
		private bool attackSwitchInputReleased = true;

		private bool jumpKeyInputReleased = true;
		private bool hijackKeyInputReleased = true;
		private bool fpsKeyInputReleased = true;
		private bool terrainModInputReleased = true;

		//Menu navigation variables
		private bool menuUpInputReleased = true;
		private bool menuDownInputReleased = true;
		private bool menuLeftInputReleased = true;
		private bool menuRightInputReleased = true;
		private bool startInputReleased = true;
		private bool backInputReleased = true;

		/// <summary>
		/// A mouse delta of 20 pixels becomes 0.1 rotation units, while a fully deflected stick,
		/// squared to 1, gives 0.05 per call.
		/// </summary>
		private const float MOUSE_ROTATION_SCALE = .005f;
		private const float GAMEPAD_ROTATION_SCALE = .05f;

		//Mouse variables
		private MouseState mouseState;
		/// <summary>
		/// Holds the cursor position the next mouse delta is measured from; GetObjectRotation
		/// resets it to the window centre on each call it handles.
		/// </summary>
		private float lastMouseX, lastMouseY;
		private int windowHeight, windowWidth;
		private int lastMouseWheelPos;

		//Keyboard variables
		private KeyboardState keyboardState;

		//Controller variables
		private GamePadState gamePadState;
		public PlayerIndex playerControllerIndex;
		public ControllerType playerControllerType = ControllerType.NONE;

		//DPad and analog stick deltas
		private Stopwatch thermalChangeDelayTimer = new Stopwatch();
		private Stopwatch massChangeDelayTimer = new Stopwatch();


		/// <summary>
		/// Leaves playerControllerType at NONE and both stopwatches stopped, so with this
		/// constructor every getter returns its neutral value.
		/// </summary>
		public GameController ()
		{
			modeSwitchInputReleased = true;
			attackSwitchInputReleased = true;
			terrainModInputReleased = true;
			jumpKeyInputReleased = true;
			menuUpInputReleased = true;
			menuDownInputReleased = true;
			menuLeftInputReleased = true;
			menuRightInputReleased = true;
			startInputReleased = true;
			backInputReleased = true;
			hijackKeyInputReleased = true;
			massChangeDelayTimer = new Stopwatch();
			thermalChangeDelayTimer = new Stopwatch();
		}

		/// <summary>
		/// The device branches each assign playerControllerType, so PC_AND_XBOX ends as PC_AND_XBOX
		/// and NONE leaves the default NONE; the keyboard and gamepad states stay empty until the
		/// first UpdateControllers call.
		/// </summary>
		public GameController(ControllerType controllerType, PlayerIndex playerIndex, int gameWindowHeight, int gameWindowWidth)
		{
			if (controllerType == ControllerType.PC_ONLY || controllerType == ControllerType.PC_AND_XBOX) {
				mouseState = new MouseState();
				// Snapshots the cursor so the first rotation delta is measured from its real
				// position rather than from the origin.
				mouseState = Mouse.GetState ();
				lastMouseX = mouseState.X;
				lastMouseY = mouseState.Y;
				// The wheel baseline starts at zero, and GetMassChangeDelta compares the
				// cumulative ScrollWheelValue against it.
				lastMouseWheelPos = 0;
				keyboardState = new KeyboardState ();
				playerControllerType = controllerType;
			}
			windowHeight = gameWindowHeight;
			windowWidth = gameWindowWidth;

			if (controllerType == ControllerType.XBOX_ONLY || controllerType == ControllerType.PC_AND_XBOX) {
				gamePadState = new GamePadState ();
				playerControllerIndex = playerIndex;
				playerControllerType = controllerType;
				
			}
				
			modeSwitchInputReleased = true;
			attackSwitchInputReleased = true;
			terrainModInputReleased = true;
			jumpKeyInputReleased = true;
			menuUpInputReleased = true;
			menuDownInputReleased = true;
			menuLeftInputReleased = true;
			menuRightInputReleased = true;
			startInputReleased = true;
			backInputReleased = true;
			hijackKeyInputReleased = true;
			// Starting the timers here means the first mass or thermal step is accepted only once
			// 100 ms have passed since construction.
			massChangeDelayTimer = Stopwatch.StartNew();
			thermalChangeDelayTimer = Stopwatch.StartNew();
		}

		//A function for testing purpose and pressing specific keys
		public bool GetTestButton(){
			
			if (hijackKeyInputReleased) {
				if (playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if (keyboardState.IsKeyDown (Keys.D0)) {
							hijackKeyInputReleased = false;
							return true;
					}
				}
				if (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if (gamePadState.DPad.Up == ButtonState.Pressed) {
						hijackKeyInputReleased = false;
						return true;
					}
				}
			} else {
				// The release check reads both cached states whatever the controller type; a
				// device that is never polled keeps an empty state with nothing pressed, so only
				// the active device decides.
				if (keyboardState.IsKeyUp (Keys.D0)) {
					if (gamePadState.DPad.Up == ButtonState.Released) {
						hijackKeyInputReleased = true;
					}
				}
			}
			return false;
		}

		//A function to handle the API's GUI switching
		public bool GetFPSToggleButton(){
			if (fpsKeyInputReleased) {
				if (playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if (keyboardState.IsKeyDown (Keys.F12)) {
						fpsKeyInputReleased = false;
						return true;
					}
				}
				if (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if (gamePadState.Buttons.RightStick == ButtonState.Pressed) {
						fpsKeyInputReleased = false;
						return true;
					}
				}
			} else {
				if (keyboardState.IsKeyUp (Keys.F12)) {
					if (gamePadState.Buttons.RightStick == ButtonState.Released) {
						fpsKeyInputReleased = true;
					}
				}
			}
			return false;
		}
			
		//A function to handle motion control of the camera
		public Vector2 GetObjectRotation()
		{

			Vector2 mouseDeltaRotation = new Vector2 (0.0f, 0.0f);
			Vector2 controllerDeltaRotation = new Vector2 (0.0f, 0.0f);
			if(ElementalGame.WINDOW_IN_FOCUS){
			//Mouse control
			if (playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
				// Ignores motion while the cursor sits on the outermost pixel row or column; in an
				// 800-wide window, X must be between 1 and 798.
				if (	mouseState.X > 0 && mouseState.X < (windowWidth - 1) &&
						mouseState.Y > 0 && mouseState.Y < (windowHeight - 1)) {
					if (lastMouseX != mouseState.X || lastMouseY != mouseState.Y) {
						float deltaX = mouseState.X - lastMouseX;
						float deltaY = mouseState.Y - lastMouseY;
						float unitX = deltaX / Math.Abs (deltaX);
						float unitY = deltaY / Math.Abs (deltaY);
						// Y is negated because screen Y grows downward; a delta of (10, -4) pixels
						// gives (0.05, 0.02).
						mouseDeltaRotation = new Vector2 (MOUSE_ROTATION_SCALE * deltaX,
							-MOUSE_ROTATION_SCALE * deltaY);
					}
				}
				// Recentres the cursor on every focused call, so the next delta is measured from
				// the centre and the cursor never reaches the window edge; an 800x600 window
				// recentres to (400, 300).
				Mouse.SetPosition (windowWidth / 2, windowHeight / 2);
				lastMouseX = windowWidth / 2;
				lastMouseY = windowHeight / 2;
			}
			}//End ElementalGame.WINDOW_IN_FOCUS
			//Controller control
			if (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {

				//For each axis, the controller values are squared to provide a finer level of control
				//those values are then multiplied by +1 or -1 to maintain proper directionality in rotation
				//Otherwise all values would be forced to act in a +/+ rotation direction
				int unitX = (int)(gamePadState.ThumbSticks.Right.X / Math.Abs(gamePadState.ThumbSticks.Right.X));
				int unitY = (int)(gamePadState.ThumbSticks.Right.Y / Math.Abs(gamePadState.ThumbSticks.Right.Y));
				// A right-stick X of -0.5 is squared to 0.25, given sign -1, and scaled to
				// -0.0125.
				controllerDeltaRotation = new Vector2 (GAMEPAD_ROTATION_SCALE * (gamePadState.ThumbSticks.Right.X * gamePadState.ThumbSticks.Right.X) * unitX, GAMEPAD_ROTATION_SCALE * (gamePadState.ThumbSticks.Right.Y * gamePadState.ThumbSticks.Right.Y) * unitY);

			}

			return mouseDeltaRotation + controllerDeltaRotation;
		}

		//A function to handle motion control of the player
		public Vector2 GetObjectMotion()
		{
			Vector2 keyboardMovementDelta = new Vector2(0.0f, 0.0f);
			if (playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
				//Keyboard control
				if (keyboardState.IsKeyDown (Keys.A)) {
					keyboardMovementDelta.X = -1;
				} else if (keyboardState.IsKeyDown (Keys.D)) {
					keyboardMovementDelta.X = 1;
				}

				if (keyboardState.IsKeyDown (Keys.W)) {
					keyboardMovementDelta.Y = 1;
				} else if (keyboardState.IsKeyDown (Keys.S)) {
					keyboardMovementDelta.Y = -1;
				}
				if (playerControllerType == ControllerType.PC_ONLY) {
					return keyboardMovementDelta;
				}
			}

			if (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
				//Controller control
				//For each axis, the controller values are squared to provide a finer level of control
				//those values are then multiplied by +1 or -1 to maintain proper directionality in rotation
				//Otherwise all values would be forced to act in a +/+ rotation direction
				int unitX = (int)(gamePadState.ThumbSticks.Left.X / Math.Abs(gamePadState.ThumbSticks.Left.X));
				int unitY = (int)(gamePadState.ThumbSticks.Left.Y / Math.Abs(gamePadState.ThumbSticks.Left.Y));
				// Squaring with the sign kept turns a half-deflected stick (0.5) into 0.25, so
				// small tilts move less than a linear mapping would.
				keyboardMovementDelta = keyboardMovementDelta + new Vector2 (gamePadState.ThumbSticks.Left.X * gamePadState.ThumbSticks.Left.X * unitX, gamePadState.ThumbSticks.Left.Y * gamePadState.ThumbSticks.Left.Y * unitY);
				if (playerControllerType == ControllerType.XBOX_ONLY) {
					return keyboardMovementDelta;
				}
			}
			return keyboardMovementDelta;
		}

		//A function to handle switching between active archetype modification modes
		public bool GetTerrainModToggle(){
			if (terrainModInputReleased) {
				if (playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if (keyboardState.IsKeyDown (Keys.LeftShift)) {
						terrainModInputReleased = false;
						return true;
					}
				}
				if (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if (gamePadState.Buttons.RightShoulder == ButtonState.Pressed || gamePadState.Buttons.B == ButtonState.Pressed) {
						terrainModInputReleased = false;
						return true;
					}
				}
			} else {
				if (gamePadState.Buttons.RightShoulder == ButtonState.Released 
					&&  keyboardState.IsKeyUp(Keys.LeftShift)){
						if (gamePadState.Buttons.B == ButtonState.Released) {
							terrainModInputReleased = true;
					}
				}
			}
			return false;
		}

		//Function to return an amount indicating the switch to a trigger state
		public float GetAttackAmount(){
			if (playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
				if (mouseState.LeftButton == ButtonState.Pressed) {
					return 0.5f;
				}
			}
			if (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
				if (gamePadState.Triggers.Right > 0) {
					return gamePadState.Triggers.Right;
				}
			}
			return 0.0f;
		}

		//Function to return an amount indicating the switch to a trigger state
		public float GetDefendAmount(){
			if (playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
				if (mouseState.RightButton == ButtonState.Pressed) {
					return .5f;
				}
			}
			if (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
				if (gamePadState.Triggers.Left > 0) {
					return gamePadState.Triggers.Left;
				}
			}
			return 0.0f;
		}

		//A function to handle switching between the hero's elemental mode, either
		//Fire, Water, Air, or Earth
		public ElementalMode GetElementModeSwitching ()
		{
			ElementalMode elementmode = ElementalMode.NONE;
			if (modeSwitchInputReleased) {
				if ((playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX)) {
					if (keyboardState.IsKeyDown (Keys.F1)) {
						elementmode = ElementalMode.EARTH_MODE;
						modeSwitchInputReleased = false;
					} else if (keyboardState.IsKeyDown (Keys.F2)) {
						elementmode = ElementalMode.WATER_MODE;
						modeSwitchInputReleased = false;
					} else if (keyboardState.IsKeyDown (Keys.F3)) {
						elementmode = ElementalMode.WIND_MODE;
						modeSwitchInputReleased = false;
					}
				}
				if(modeSwitchInputReleased && (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX)) {
					if (gamePadState.Buttons.A == ButtonState.Pressed) {
						elementmode = ElementalMode.EARTH_MODE;
						modeSwitchInputReleased = false;
					} else if (gamePadState.Buttons.X == ButtonState.Pressed) {
						elementmode = ElementalMode.WATER_MODE;
						modeSwitchInputReleased = false;
					} else if (gamePadState.Buttons.Y == ButtonState.Pressed) {
						elementmode = ElementalMode.WIND_MODE;
						modeSwitchInputReleased = false;
					}
				}
			} else {
				if (gamePadState.Buttons.A == ButtonState.Released && gamePadState.Buttons.X == ButtonState.Released
					&& gamePadState.Buttons.Y == ButtonState.Released
					&& keyboardState.IsKeyUp(Keys.F1)
					&& keyboardState.IsKeyUp(Keys.F2)
					&& keyboardState.IsKeyUp(Keys.F3)) {
						modeSwitchInputReleased = true;
				}
			}
			return elementmode;
		}

		//A function to handle switching between mass Modification amounts
		public int GetMassChangeDelta ()
		{
			int changeAmount = 0;
			if (massChangeDelayTimer.ElapsedMilliseconds >= 100) {
				if (playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if (keyboardState.IsKeyDown (Keys.D3) || keyboardState.IsKeyDown (Keys.Up)) {
						changeAmount += 5;
						massChangeDelayTimer = Stopwatch.StartNew ();
					} else if (keyboardState.IsKeyDown (Keys.D4) || keyboardState.IsKeyDown (Keys.Down)) {
						changeAmount -= 5;
						massChangeDelayTimer = Stopwatch.StartNew ();
					}
					// The wheel counts only once it has moved at least 100 units from the
					// baseline, and its result overwrites any keyboard step from the same call.
					if (Math.Abs (mouseState.ScrollWheelValue - lastMouseWheelPos) >= 100) {
						// A movement of 240 units gives (int)2.4 = 2, times 5 = +10. The baseline
						// then jumps to the current value, so the leftover 40 units are dropped.
						changeAmount = (int)((mouseState.ScrollWheelValue - lastMouseWheelPos) / 100.0f) * 5;
						lastMouseWheelPos = mouseState.ScrollWheelValue;
						massChangeDelayTimer = Stopwatch.StartNew ();
					}
				}

				if (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if (gamePadState.DPad.Up == ButtonState.Pressed) {
						changeAmount += 5;
						massChangeDelayTimer = Stopwatch.StartNew ();
					} else if (gamePadState.DPad.Down == ButtonState.Pressed) {
						changeAmount -= 5;
						massChangeDelayTimer = Stopwatch.StartNew ();
					}
				}
			}
			return changeAmount;
		}

		//A function to handle switching between amounts of thermal Modification per tick
		public int GetThermalChangeDelta ()
		{
			int changeAmount = 0;
			if (thermalChangeDelayTimer.ElapsedMilliseconds >= 100) {
				if (playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if (keyboardState.IsKeyDown (Keys.D1) || keyboardState.IsKeyDown (Keys.Left)) {
						changeAmount -= 5;
						thermalChangeDelayTimer = Stopwatch.StartNew ();
					} else if (keyboardState.IsKeyDown (Keys.D2) || keyboardState.IsKeyDown (Keys.Right)) {
						changeAmount += 5;
						thermalChangeDelayTimer = Stopwatch.StartNew ();
					}
				}
				if (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if (gamePadState.DPad.Left == ButtonState.Pressed) {
						changeAmount -= 5;
						thermalChangeDelayTimer = Stopwatch.StartNew ();
					} else if (gamePadState.DPad.Right == ButtonState.Pressed) {
						changeAmount += 5;
						thermalChangeDelayTimer = Stopwatch.StartNew ();
					}
				}
			}
			return changeAmount;
		}

		//A function to handle jumping
		public bool GetJumpKey(){
			if (jumpKeyInputReleased) {
				if (playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if (keyboardState.IsKeyDown (Keys.Space)) {
						jumpKeyInputReleased = false;
						return true;
					}
				}
				if (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if (gamePadState.Buttons.LeftShoulder == ButtonState.Pressed) {
						jumpKeyInputReleased = false;
						return true;
					}
				}
			} else {
				if (keyboardState.IsKeyUp (Keys.Space)) {
					if (gamePadState.Buttons.LeftShoulder == ButtonState.Released) {
						jumpKeyInputReleased = true;
					}
				}
			}
			return false;
		}
//Start Menu navigation functions

		public bool GetMenuLeft (){
			if (menuLeftInputReleased) {
				if (playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if(keyboardState.IsKeyDown(Keys.Left)){
						menuLeftInputReleased = false;
						return true;
					}
				}
				if (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if(gamePadState.DPad.Left == ButtonState.Pressed || gamePadState.ThumbSticks.Left.X < 0){
						menuLeftInputReleased = false;
						return true;
					}
				}
			}else{
				if(gamePadState.DPad.Left == ButtonState.Released){
					if(gamePadState.ThumbSticks.Left.X == 0){
						if(keyboardState.IsKeyUp(Keys.Left)){
							menuLeftInputReleased = true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Mirrors GetMenuLeft for positive stick X, the DPad Right and the Right key.
		/// </summary>
		public bool GetMenuRight (){
			if (menuRightInputReleased) {
				if (playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if(keyboardState.IsKeyDown(Keys.Right)){
						menuRightInputReleased = false;
						return true;
					}
				}
				if (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if(gamePadState.DPad.Right == ButtonState.Pressed || gamePadState.ThumbSticks.Left.X > 0){
						menuRightInputReleased = false;
						return true;
					}
				}
			}else{
				if(gamePadState.DPad.Right == ButtonState.Released){
					if(gamePadState.ThumbSticks.Left.X == 0){
						if(keyboardState.IsKeyUp(Keys.Right)){
							menuRightInputReleased = true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Uses positive left-stick Y; the Up key and DPad Up are shared with the mass step and
		/// GetTestButton.
		/// </summary>
		public bool GetMenuUp (){
			if (menuUpInputReleased) {
				if (playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if(keyboardState.IsKeyDown(Keys.Up)){
						menuUpInputReleased = false;
						return true;
					}
				}
				if (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if(gamePadState.DPad.Up == ButtonState.Pressed || gamePadState.ThumbSticks.Left.Y > 0){
						menuUpInputReleased = false;
						return true;
					}
				}
			}else{
				if(gamePadState.DPad.Up == ButtonState.Released){
					if(gamePadState.ThumbSticks.Left.Y == 0){
						if(keyboardState.IsKeyUp(Keys.Up)){
							menuUpInputReleased = true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Uses negative left-stick Y; the Down key and DPad Down are shared with the mass step.
		/// </summary>
		public bool GetMenuDown (){
			if (menuDownInputReleased) {
				if (playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if(keyboardState.IsKeyDown(Keys.Down)){
						menuDownInputReleased = false;
						return true;
					}
				}
				if (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if(gamePadState.DPad.Down == ButtonState.Pressed || gamePadState.ThumbSticks.Left.Y < 0){
						menuDownInputReleased = false;
						return true;
					}
				}
			}else{
				if(gamePadState.DPad.Down == ButtonState.Released){
					if(gamePadState.ThumbSticks.Left.Y == 0){
						if(keyboardState.IsKeyUp(Keys.Down)){
							menuDownInputReleased = true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Enter or Start reports one press, using the same latch pattern as the other buttons.
		/// </summary>
		public bool GetStartPressed ()
		{
			if (startInputReleased) {
				if (playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if (keyboardState.IsKeyDown (Keys.Enter)) {
						startInputReleased = false;
						return true;
					}
				}
				if (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if (gamePadState.Buttons.Start == ButtonState.Pressed) {
						startInputReleased = false;
						return true;
					}
				}
			} else {
				if (keyboardState.IsKeyUp (Keys.Enter)) {
					if (gamePadState.Buttons.Start == ButtonState.Released) {
						startInputReleased = true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Exposes the start latch directly. It turns false when GetStartPressed reports a press
		/// and true again only on a later GetStartPressed call that sees both Enter and Start up.
		/// </summary>
		public bool GetStartReleased(){
			return startInputReleased;
		}

		/// <summary>
		/// Escape or the Back button reports one press per hold.
		/// </summary>
		public bool GetBackPressed ()
		{
			if (backInputReleased) {
				if (playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if (keyboardState.IsKeyDown (Keys.Escape)) {
						backInputReleased = false;
						return true;
					}
				}
				if (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
					if (gamePadState.Buttons.Back == ButtonState.Pressed) {
						backInputReleased = false;
						return true;
					}
				}
			} else {
				if (keyboardState.IsKeyUp (Keys.Escape)) {
					if (gamePadState.Buttons.Back == ButtonState.Released) {
						backInputReleased = true;
					}
				}
			}
			return false;
		}

		//Resets the ElementalGame's TimeSpent timer when a button is depressed
		public void AnyButtonPressed(){
			if(!modeSwitchInputReleased || !attackSwitchInputReleased ||
				!jumpKeyInputReleased || !hijackKeyInputReleased ||
				!fpsKeyInputReleased || !terrainModInputReleased ||
				!menuUpInputReleased || !menuDownInputReleased ||
				!menuLeftInputReleased || !menuRightInputReleased ||
				!startInputReleased || !backInputReleased){
				ElementalGame.jiggler.Reset ();
				ElementalGame.jiggler.Start ();
			}
		}

		//A function to update the local variables used to store per-frame input states
		public void UpdateControllers ()
		{
			if (playerControllerType == ControllerType.PC_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
				if (ElementalGame.WINDOW_IN_FOCUS) {
					mouseState = Mouse.GetState ();
					keyboardState = Keyboard.GetState ();
				}
			}
			if (playerControllerType == ControllerType.XBOX_ONLY || playerControllerType == ControllerType.PC_AND_XBOX) {
				gamePadState = GamePad.GetState (playerControllerIndex);
			}
		}
	}
}
