/*
 * Runs a locally controlled player. Each Update reads the GameController into controllerInput,
 * picks an attack mode, queues controller rumble, refreshes the heads-up display and then hands
 * off to the base Player update. Rumble is kept as a list of timed events. Their amounts are
 * summed into per-motor totals, capped at 1 when sent to the gamepad, and subtracted again as each
 * event's stopwatch runs out. UpdateHUD relies on CreateHUD having run first, since CreateHUD
 * builds the HeadsUpDisplay and records the index of every image that UpdateHUD later moves,
 * resizes or shows. LoadLevel resets controller and rumble state, places the spawn point from the
 * level node's fractional start coordinates and marks the player connected.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace ElementalGame
{
    //####################################################################################

    public class Human : Player
    {
        /// <summary>
        /// Attack rumble lasts this long, and terrain-modification rumble lasts 50 ms longer, so
        /// 150 ms.
        /// </summary>
        const int RUMBLE_TIME_MSEC = 100;
        /// <summary>
        /// Per-motor cap applied only when values are sent to the gamepad; the stored totals
        /// themselves are never capped.
        /// </summary>
        const float MAX_RUMBLE_VALUE = 1f;
        /// <summary>
        /// Idle window after the last AddRumble; once it passes, UpdateRumble silences everything.
        /// </summary>
        const int STOP_ALL_RUMBLETIME_MILLI = 300;
        /// <summary>
        /// Replaced with a fresh controller on every LoadLevel.
        /// </summary>
        public GameController playerController = new GameController();
        /// <summary>
        /// Replaced in CreateHUD by a display bound to this player's index and viewport.
        /// </summary>
        public HeadsUpDisplay HUD = new HeadsUpDisplay();

        public bool rumbleEnabled = true;

        /// <summary>
        /// One timed vibration request, holding the motor amounts it added to the totals and how
        /// long it lasts, measured by its own stopwatch from Activate.
        /// </summary>
        class RumbleEvent
        {
            public float leftRumbleAmount;
            public float rightRumbleAmount;
            public int rumbleDuration;
            public Stopwatch timer;

            /// <summary>
            /// A fresh event reads as already stopped, because an unstarted stopwatch and a zero
            /// duration compare as 0 &gt;= 0; AddRumble always calls Activate right after creating
            /// one.
            /// </summary>
            public RumbleEvent()
            {
                leftRumbleAmount = 0;
                rightRumbleAmount = 0;
                rumbleDuration = 0;
                timer = new Stopwatch();
            }

            public void Activate(float left, float right, int duration)
            {
                leftRumbleAmount = left;
                rightRumbleAmount = right;
                rumbleDuration = duration;
                // Starting a new stopwatch here makes the duration count from activation rather
                // than from construction.
                timer = Stopwatch.StartNew();
            }

            public Boolean HasStopped()
            {
                // A duration of zero or less counts as stopped at the very next check.
                if (timer.ElapsedMilliseconds >= rumbleDuration)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Pending rumble events, never more than 5 because AddRumble refuses further ones.
        /// </summary>
        List<RumbleEvent> rumbleEventList = new List<RumbleEvent>();
        Stopwatch stopAllRumble = new Stopwatch();

        /// <summary>
        /// Display indices returned by HUD.AddImageDisplay in CreateHUD and used by UpdateHUD; each
        /// is 0 until CreateHUD runs.
        /// </summary>
        int hudFireDark;
        int hudFireLit;
        int hudEarthDark;
        int hudEarthLit;
        int hudAirDark;
        int hudWaterDark;
        int hudWaterLit;
        int hudAirLit;
        int stickBack;
        int stickBack2;
        int plungerMana;
        int plungerHealth;
        int hudEarthShield;
        int hudFireShield;
        int hudWaterShield;
        int hudAirShield;
        int hudTargetIndex;
        int hudAOE;
        int hudDirect;
        int hudDPadGlyph;
        int hudDPadRetical;
        /// <summary>
        /// Viewport height divided by the game window height, used to scale every HUD size and
        /// offset; it is 0 until CreateHUD runs.
        /// </summary>
        float sizeRatioH;
        public int hudKillsIndex;
        int width;

        int manaIndex;
        int healthIndex;
        Texture2D borderTexture_top;
        Texture2D borderTexture_side;
        public bool isConnected = false;
        /// <summary>
        /// Uncapped sums of the amounts of all pending events, one per motor.
        /// </summary>
        public float leftRumbleAmount = 0;
        public float rightRumbleAmount = 0;

        //####################################################################################

        public Human()
        {
        }

        //####################################################################################

        public Human(int playerNumber) :
            base(playerNumber, ObjectLibrary.darkMatter[ObjectLibrary.darkMatterIterator++])
        {
            // The base call advances the shared ObjectLibrary.darkMatterIterator, so each new
            // Human claims the next darkMatter entry; the player stays unconnected until
            // LoadLevel.
            isConnected = false;
            rumbleEventList.Clear();

            // Gives the player's mass its PLAYER type and a pointer back to this Human.
            mass.objectType = Mass.ObjectType.PLAYER;
            mass.gameObjectPointer = this;
        }

        //####################################################################################

        public override void LoadGame(GraphicsDeviceManager graphics, ContentManager content)
        {
            // Adds no loading of its own; the HUD textures are loaded in CreateHUD.
            base.LoadGame(graphics, content);
        }

        //####################################################################################

        public override void LoadLevel(GraphicsDeviceManager graphics, ContentManager content, XmlNode node)
        {
            // Runs before the controller is replaced, so the motors are zeroed on the old
            // controller's index.
            StopAllSoundsAndRumble();
            playerController = new GameController();
            rumbleEventList.Clear();
            leftRumbleAmount = 0;
            rightRumbleAmount = 0;

            isConnected = true;

            try
            {
                // startx and startz are fractions of the collision map, parsed with the invariant
                // culture so the decimal point is read the same in any locale. For example, startx
                // 0.25 on a map of size 512 gives terrain X 128, with the int cast truncating
                // toward zero.
                int terrainX = (int)(Terrain.collisionMapSize * float.Parse(node.Attributes["startx"].Value, CultureInfo.InvariantCulture));
                int terrainZ = (int)(Terrain.collisionMapSize * float.Parse(node.Attributes["startz"].Value, CultureInfo.InvariantCulture));
                // The spawn height is spawnTerrainHeight plus 50.
                SetSpawnPoint(new Vector3(terrainX, spawnTerrainHeight + 40f + 10f, terrainZ));
            }
            catch
            {
                // If either attribute is missing or cannot be parsed, the level load fails here
                // rather than leave a connected player without its spawn point and level state.
                throw;
            }

            // Base level loading runs only after the spawn point has been set.
            base.LoadLevel(graphics, content, node);
        }

        //####################################################################################

        public void UpdateRumble()        
        {
            // A PC-only controller has no gamepad to vibrate, so rumble state is left untouched.
            if (playerController.playerControllerType == GameController.ControllerType.PC_ONLY) return;

            // A dead player's motors are zeroed on every call, but pending events and totals are
            // kept.
            if (IsAlive() == false)
            {
                GamePad.SetVibration(playerController.playerControllerIndex, 0, 0);
                return;
            }

            // stopAllRumble is restarted by every AddRumble call. If 300 ms pass with no new
            // rumble, the motors and their totals are zeroed and every pending event is dropped.
            // Before the first AddRumble the stopwatch has never run, reads 0, and this never
            // fires.
            if (stopAllRumble.ElapsedMilliseconds >= STOP_ALL_RUMBLETIME_MILLI)
            {
                GamePad.SetVibration(playerController.playerControllerIndex, 0, 0);
                rumbleEventList.Clear();
                leftRumbleAmount = 0;
                rightRumbleAmount = 0;
            }
                
            // LEFT is checked first, so a hit on both sides rumbles only the left motor. Each hit
            // adds a half-strength 50 ms event and sets currentState back to NORMAL.
            if (hitWhere.Contains(HitWhere.LEFT))
            {
                AddRumble(0.5f, 0f, 50);
                currentState = PlayerState.NORMAL;
            }
            else if (hitWhere.Contains(HitWhere.RIGHT))
            {
                AddRumble(0f, 0.5f, 50);
                currentState = PlayerState.NORMAL;
            }

            // Each expired event is subtracted and the capped totals are sent again. With events
            // of 0.3 and 0.9 running, the total is 1.2 and 1.0 is sent; when the 0.9 event stops,
            // 0.3 remains and 0.3 is sent. The decrement after RemoveAt keeps the loop from
            // skipping the next entry.
            for (int i=0; i<rumbleEventList.Count; i++)
            {
                if (rumbleEventList[i].HasStopped())
                {
                    leftRumbleAmount -= rumbleEventList[i].leftRumbleAmount;
                    rightRumbleAmount -= rumbleEventList[i].rightRumbleAmount;
                    GamePad.SetVibration(playerController.playerControllerIndex, Math.Min(leftRumbleAmount, MAX_RUMBLE_VALUE), Math.Min(rightRumbleAmount, MAX_RUMBLE_VALUE));
                    rumbleEventList.RemoveAt(i);
                    i--;
                }
            }
        }

        //####################################################################################

        public void AddRumble(float left, float right, int duration)            
        {
            // With rumble disabled, requests are dropped rather than queued.
            if (playerController.playerControllerType == GameController.ControllerType.PC_ONLY || rumbleEnabled == false) return;

            // A sixth simultaneous request is discarded, so its amounts never reach the totals.
            if (rumbleEventList.Count >= 5)
            {
                Debug.Print("rumbleEvent limit hit");
                return;
            }

            rumbleEventList.Add(new RumbleEvent());
            rumbleEventList[rumbleEventList.Count - 1].Activate(left, right, duration);

            // Amounts add up across overlapping events and are capped at 1 per motor when sent, so
            // the totals stay exact as events stop. For example, 0.5 plus 0.8 is sent as 1.0.
            leftRumbleAmount += left;
            rightRumbleAmount += right;

            GamePad.SetVibration(playerController.playerControllerIndex, Math.Min(leftRumbleAmount, MAX_RUMBLE_VALUE), Math.Min(rightRumbleAmount, MAX_RUMBLE_VALUE));
            // Restarting this stopwatch on every request delays the 300 ms silence in
            // UpdateRumble.
            stopAllRumble = Stopwatch.StartNew();
        }


        //####################################################################################

        public override void Update(ObjectLibrary objectLibrary, float dt)
        {
            // Without a controller the player skips input, HUD, rumble and the base update for
            // this frame.
            if (playerController == null) return;
            playerController.UpdateControllers();

            // With manualOverride set, controllerInput keeps whatever was written elsewhere, but
            // the rumble, HUD and base update below still run on it.
            if (controllerInput.manualOverride == false)
            {
                controllerInput.playerRotation = playerController.GetObjectRotation();
                controllerInput.playerMotion = playerController.GetObjectMotion();
                controllerInput.attackAmount = playerController.GetAttackAmount();
                controllerInput.defendAmount = playerController.GetDefendAmount();  
                // Attack and defend cancel out. With attack 1 and defend 1, elementUse is 0, the
                // mode falls through to ATTACK because attackAmount is positive, and no element
                // rumble is queued below.
                controllerInput.elementUse = controllerInput.attackAmount - controllerInput.defendAmount;              
                controllerInput.terrainModToggle = playerController.GetTerrainModToggle();
                controllerInput.modeSwitch = playerController.GetElementModeSwitching();
                controllerInput.jump = playerController.GetJumpKey();
                controllerInput.massChangeDelta = playerController.GetMassChangeDelta();
                controllerInput.thermalChangeDelta = playerController.GetThermalChangeDelta();

                // D-pad mass or thermal changes, any movement and jumping each play their own
                // sound on every frame they occur.
                if (controllerInput.massChangeDelta != 0 || controllerInput.thermalChangeDelta != 0)
                {
                    Audio.MenuDPad();
                }

                if (controllerInput.playerMotion.Length() > 0)
                {
                    Audio.Walking();
                }

                if (controllerInput.jump)
                {
                    Audio.Jump();
                }

                if(controllerInput.terrainModToggle)
                {
                    // The mode flips on every frame that GetTerrainModToggle returns true.
                    terrainModEnabled = !terrainModEnabled;
                }

                // Terrain modification takes precedence over attack only while the mode is on and
                // attack and defend differ.
                if (terrainModEnabled && controllerInput.elementUse != 0)
                {
                    controllerInput.attackMode = GameController.AttackMode.TERRAIN_MOD;
                }
                else if (controllerInput.attackAmount > 0)
                {
                    controllerInput.attackMode = GameController.AttackMode.ATTACK;
                }
                else
                {
                    controllerInput.attackMode = GameController.AttackMode.NONE;
                }
            }
            // Rumble is queued on every frame that element use continues, so with 100 to 150 ms
            // events the 5-event limit in AddRumble bounds how many overlap.
            if (controllerInput.elementUse != 0)
            {
                float left = 0;
                float right = 0;
                if (controllerInput.attackMode == GameController.AttackMode.TERRAIN_MOD)
                {
                    if (controllerInput.defendAmount > 0)
                    {
                        left = 0.4f;
                    }
                    if (controllerInput.attackAmount > 0)
                    {
                        right = 0.4f;
                    }
                    // In terrain mode the motor strengths are the raw defend and attack amounts,
                    // lasting 150 ms.
                    AddRumble(controllerInput.defendAmount, controllerInput.attackAmount, RUMBLE_TIME_MSEC+50);
                }
                else
                {
                    if (controllerInput.defendAmount > 0)
                    {
                        left = 0.1f;
                    }
                    if (controllerInput.attackAmount > 0)
                    {
                        right = 0.2f;
                    }
                    // Outside terrain mode, defending gives a 0.1 left pulse and attacking a 0.2
                    // right pulse, each lasting 100 ms.
                    AddRumble(left, right, RUMBLE_TIME_MSEC);
                }
            }

            // The HUD and rumble are refreshed before the base update, so both show this frame's
            // input against the state left by the previous update.
            UpdateHUD();
            UpdateRumble();
            base.Update(objectLibrary,dt);
        }

        //####################################################################################

        public void UpdateHUD()
        {
            // The player's own thermal and mass values are clamped to 75 here, not just their
            // display; only the upper bound is enforced.
            if (particleThermalValue > 75) particleThermalValue = 75;
            if (particleMassValue > 75) particleMassValue = 75;
            // The border textures are null until CreateHUD loads them, so the reticle is not moved
            // before then.
            if (borderTexture_side != null)
            {
                int yOffset = 25;
                // The reticle moves right with thermal value and up with mass value. At ratio 1,
                // thermal 0 puts it 16 pixels right of the side border, and thermal 75 puts it 91
                // pixels right.
                HUD.UpdateImagePosition(hudDPadRetical, new Vector2(borderTexture_side.Width + (16 + particleThermalValue) * sizeRatioH, HUD.parentViewport.Height - yOffset - (borderTexture_top.Height + particleMassValue) * sizeRatioH));
            }
            // Bars scale with health and mana out of 100. Health 50 at ratio 1 gives a 100-pixel
            // bar out of 200.
            HUD.UpdateImageScale(healthIndex, 1, health / 100f);
            HUD.UpdateImageScale(manaIndex, 1, manna / 100f);
            HUD.UpdateImageHeight(healthIndex, (int)((health / 100f) * 200 * sizeRatioH));
            HUD.UpdateImageHeight(manaIndex, (int)((manna / 100f) * 200 * sizeRatioH));
            // Plungers follow the bars only above 80 percent; below that they keep the last height
            // set.
            if (health / 100f > 0.8) { HUD.UpdateImageHeight(plungerHealth, (int)((health / 100f) * 200 * sizeRatioH)); }
            if (manna / 100f > 0.8) { HUD.UpdateImageHeight(plungerMana, (int)((manna / 100f) * 200 * sizeRatioH)); }
            HUD.UpdateText(hudKillsIndex, "Kills: " + kills);
            // Each dark and lit glyph pair shares one position, and exactly one of the two is
            // drawn.
            HUD.UpdateImageDraw(hudAirDark, !airElementSelected);
            HUD.UpdateImageDraw(hudAirLit, airElementSelected);
            HUD.UpdateImageDraw(hudFireDark, !fireElementSelected);
            HUD.UpdateImageDraw(hudFireLit, fireElementSelected);
            HUD.UpdateImageDraw(hudWaterDark, !waterElementSelected);
            HUD.UpdateImageDraw(hudWaterLit, waterElementSelected);
            HUD.UpdateImageDraw(hudEarthDark, !earthElementSelected);
            HUD.UpdateImageDraw(hudEarthLit, earthElementSelected);
            // All four shield icons are hidden, then only the active shield's icon is switched on.
            HUD.UpdateImageDraw(hudEarthShield, false);
            HUD.UpdateImageDraw(hudFireShield, false);
            HUD.UpdateImageDraw(hudWaterShield, false);
            HUD.UpdateImageDraw(hudAirShield, false);
            // If no shield type matches, all four shield icons stay hidden.
            if (activeShield == ShieldType.WIND_SHIELD)
            {
                HUD.UpdateImageDraw(hudAirShield, true);
            }
            else if (activeShield == ShieldType.EARTH_SHIELD)
            {
                HUD.UpdateImageDraw(hudEarthShield, true);
            }
            else if (activeShield == ShieldType.FIRE_SHIELD)
            {
                HUD.UpdateImageDraw(hudFireShield, true);
            }
            else if (activeShield == ShieldType.WATER_SHIELD)
            {
                HUD.UpdateImageDraw(hudWaterShield, true);
            }
            // The direct and area icons share a position and swap with terrainModEnabled.
            if (!terrainModEnabled)
            {
                HUD.UpdateImageDraw(hudDirect, true);
                HUD.UpdateImageDraw(hudAOE, false);
            }
            else
            {
                HUD.UpdateImageDraw(hudDirect, false);
                HUD.UpdateImageDraw(hudAOE, true);
            }
        }

        //####################################################################################

        public void CreateHUD(Viewport viewport, ContentManager content)
        {
            // A viewport half the game window's height gives 0.5, so a 200-unit bar becomes 100
            // pixels.
            sizeRatioH = (float)(viewport.Height) / (float)(ElementalGame.GAME_WINDOW_HEIGHT);
            width = viewport.Width;
            // The new display drops every image added earlier, and the indices stored below refer
            // only to it.
            HUD = new HeadsUpDisplay(playerIndex, viewport);

            // Both border textures are loaded first because most positions below are offset by
            // their sizes.
            borderTexture_side = content.Load<Texture2D>("_textures/box_sides_small");
            borderTexture_top = content.Load<Texture2D>("_textures/box_top_small");
            // The backing panel is added before the bars and glyphs, and its index is not kept
            // because it is never updated.
            HUD.AddImageDisplay(content.Load<Texture2D>("_textures/HudBacking"), new Vector2(viewport.Width - borderTexture_side.Width - 171 * sizeRatioH, (float)(borderTexture_side.Width)), (int)(171 * sizeRatioH), (int)(380 * sizeRatioH), Color.White, true);
            // The kills text sits at a fixed unscaled position.
            hudKillsIndex = HUD.AddTextDisplay("Kills:", new Vector2(60, 40), Color.Black);
            healthIndex = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/Health"), new Vector2(viewport.Width - 100 * sizeRatioH - borderTexture_side.Width, (float)(borderTexture_side.Width)), (int)(50 * sizeRatioH), (int)(200 * sizeRatioH), Color.White, true);
            manaIndex = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/Manna"), new Vector2(viewport.Width - 50 * sizeRatioH - borderTexture_side.Width, (float)(borderTexture_side.Width)), (int)(50 * sizeRatioH), (int)(200 * sizeRatioH), Color.White, true);
            // The plungers sit 10 pixels above their bars and use the same 50 by 200 scaled size.
            plungerMana = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/plunger"), new Vector2(viewport.Width - 50 * sizeRatioH - borderTexture_side.Width , (float)(borderTexture_side.Width-10)), (int)(50 * sizeRatioH), (int)(200 * sizeRatioH), Color.White, true);
            plungerHealth = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/plunger"), new Vector2(viewport.Width - 100 * sizeRatioH - borderTexture_side.Width, (float)(borderTexture_side.Width-10)), (int)(50 * sizeRatioH), (int)(200 * sizeRatioH), Color.White, true);
            stickBack = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/syringe"), new Vector2(viewport.Width - 100 * sizeRatioH - borderTexture_side.Width , (float)(borderTexture_side.Width)), (int)(50 * sizeRatioH), (int)(200 * sizeRatioH), Color.White, true);
            stickBack2 = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/syringe"), new Vector2(viewport.Width - 50 * sizeRatioH - borderTexture_side.Width, (float)(borderTexture_side.Width)), (int)(50 * sizeRatioH), (int)(200 * sizeRatioH), Color.White, true);

            // Dark glyphs start visible and lit ones hidden; UpdateHUD switches them from the
            // selected elements.
            hudFireDark = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/ModGlyphDark"), new Vector2(viewport.Width - 50 * sizeRatioH - borderTexture_side.Width, borderTexture_side.Width + 250 * sizeRatioH), (int)(50 * sizeRatioH), (int)(50 * sizeRatioH), Color.White, true);
            hudFireLit = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/ModGlyph"), new Vector2(viewport.Width - 50 * sizeRatioH - borderTexture_side.Width, borderTexture_side.Width + 250 * sizeRatioH), (int)(50 * sizeRatioH), (int)(50 * sizeRatioH), Color.White, false);
            hudEarthDark = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/EarthDark"), new Vector2(viewport.Width - 75 * sizeRatioH - borderTexture_side.Width, borderTexture_side.Width + 295 * sizeRatioH), (int)(50 * sizeRatioH), (int)(50 * sizeRatioH), Color.White, true);
            hudEarthLit = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/EarthLit"), new Vector2(viewport.Width - 75 * sizeRatioH - borderTexture_side.Width, borderTexture_side.Width + 295 * sizeRatioH), (int)(50 * sizeRatioH), (int)(50 * sizeRatioH), Color.White, false);
            hudAirDark = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/AirDark"), new Vector2(viewport.Width - 75 * sizeRatioH - borderTexture_side.Width, borderTexture_side.Width + 205 * sizeRatioH), (int)(50 * sizeRatioH), (int)(50 * sizeRatioH), Color.White, true);
            hudWaterDark = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/WaterDark"), new Vector2(viewport.Width - 100 * sizeRatioH - borderTexture_side.Width, borderTexture_side.Width + 250 * sizeRatioH), (int)(50 * sizeRatioH), (int)(50 * sizeRatioH), Color.White, true);
            hudWaterLit = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/WaterLit"), new Vector2(viewport.Width - 100 * sizeRatioH - borderTexture_side.Width, borderTexture_side.Width + 250 * sizeRatioH), (int)(50 * sizeRatioH), (int)(50 * sizeRatioH), Color.White, false);
            hudAirLit = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/AirLit"), new Vector2(viewport.Width - 75 * sizeRatioH - borderTexture_side.Width, borderTexture_side.Width + 205 * sizeRatioH), (int)(50 * sizeRatioH), (int)(50 * sizeRatioH), Color.White, false);
            // All four shield icons share one spot and start hidden.
            hudEarthShield = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/EarthShield"), new Vector2(viewport.Width - 150 * sizeRatioH - borderTexture_side.Width, borderTexture_side.Width + 15 * sizeRatioH), (int)(40 * sizeRatioH), (int)(40 * sizeRatioH), Color.White, false);
            hudFireShield = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/FireShield"), new Vector2(viewport.Width - 150 * sizeRatioH - borderTexture_side.Width, borderTexture_side.Width + 15 * sizeRatioH), (int)(40 * sizeRatioH), (int)(40 * sizeRatioH), Color.White, false);
            hudWaterShield = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/WaterShield"), new Vector2(viewport.Width - 150 * sizeRatioH - borderTexture_side.Width, borderTexture_side.Width + 15 * sizeRatioH), (int)(40 * sizeRatioH), (int)(40 * sizeRatioH), Color.White, false);
            hudAirShield = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/AirShield"), new Vector2(viewport.Width - 150 * sizeRatioH - borderTexture_side.Width, borderTexture_side.Width + 15 * sizeRatioH), (int)(40 * sizeRatioH), (int)(40 * sizeRatioH), Color.White, false);
            hudAOE = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/ModGlyph"), new Vector2(viewport.Width - 145 * sizeRatioH - borderTexture_side.Width , borderTexture_side.Width + 70 * sizeRatioH), (int)(40 * sizeRatioH), (int)(40 * sizeRatioH), Color.White, false);
            hudDirect = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/HudDirect"), new Vector2(viewport.Width - 145 * sizeRatioH - borderTexture_side.Width , borderTexture_side.Width + 70 * sizeRatioH), (int)(40 * sizeRatioH), (int)(40 * sizeRatioH), Color.White, true);

            int targetSize = (int)(50 * sizeRatioH);
            // The target is centred in the viewport, using the integer half of its size.
            hudTargetIndex = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/target"), new Vector2((viewport.Width / 2f) - (targetSize / 2), (viewport.Height / 2f) - (targetSize / 2)), targetSize, targetSize, Color.White, true);
            hudDPadGlyph = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/DPAD_Glyph"), new Vector2(borderTexture_side.Width, viewport.Height - borderTexture_top.Height - 100 * sizeRatioH), (int)(100 * sizeRatioH), (int)(100 * sizeRatioH), Color.White, true);
            // This starting point equals the position UpdateHUD computes when thermal and mass are
            // both 0.
            hudDPadRetical = HUD.AddImageDisplay(content.Load<Texture2D>("_textures/DPAD_Target"), new Vector2(borderTexture_side.Width + 16 * sizeRatioH, viewport.Height - 25 - (borderTexture_top.Height * sizeRatioH)), (int)(10 * sizeRatioH), (int)(10 * sizeRatioH), Color.White, true);

            // Border tiles repeat at their own width across the top and bottom edges and at their
            // own height down both sides; the last tile in each row or column may extend past the
            // viewport edge.
            for (int x = 0; x < viewport.Width; x += borderTexture_top.Width)
            {
                HUD.AddImageDisplay(borderTexture_top, new Vector2(x, 0), borderTexture_top.Width, borderTexture_top.Height, Color.White, true);
                HUD.AddImageDisplay(borderTexture_top, new Vector2(x, viewport.Height - borderTexture_top.Height), borderTexture_top.Width, borderTexture_top.Height, Color.White, true);
            }
            for (int y = 0; y < viewport.Height; y += borderTexture_side.Height)
            {
                HUD.AddImageDisplay(borderTexture_side, new Vector2(0, y), borderTexture_side.Width, borderTexture_side.Height, Color.White, true);
                HUD.AddImageDisplay(borderTexture_side, new Vector2(viewport.Width - borderTexture_side.Width, y), borderTexture_side.Width, borderTexture_side.Height, Color.White, true);
            }
        }

        //###################################################################
        public void StopAllSoundsAndRumble()
        {
            // Only sound and the motors are stopped; pending rumble events and totals stay until
            // cleared by LoadLevel or the idle timeout in UpdateRumble.
            StopAllSounds();
            GamePad.SetVibration(playerController.playerControllerIndex, 0, 0);
        }
    }
}
