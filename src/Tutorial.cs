/*
 * Runs one-time tutorial pop-ups keyed by a string id. SetUpTutorials must run before Show: it
 * builds the table from id to action and marks every id as not yet shown, and calling it again
 * resets every id. Show runs an id's action only if the id has not been shown and
 * TutorialsActivated is true, then marks it shown so later calls return false. The actions put up
 * text boxes through Engine.TextBoxManager. Their control names come from properties that check
 * Engine.UsingController, so the text matches the control scheme in use when the tutorial appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using YCOM.HQ.Stats;

namespace YCOM
{
    public static class Tutorial
    {
        /// <summary>
        /// Action for each id. The lambdas build their strings when they are invoked, not when the
        /// table is built, so the button names reflect the current control scheme.
        /// </summary>
        static Dictionary<String, Action> tutorialActions;
        /// <summary>
        /// Shown flag for each id, with exactly the same keys as tutorialActions.
        /// </summary>
        static Dictionary<String, bool> tutorialShown;
        /// <summary>
        /// Global switch read only by Show. While it is false nothing is shown or marked, so
        /// tutorials skipped during that time can still appear after it is set back to true.
        /// </summary>
        public static bool TutorialsActivated = true;

        /// <summary>
        /// Before SetUpTutorials has run, the dictionaries are null and this throws
        /// NullReferenceException. An id not in the table throws KeyNotFoundException. Returns true
        /// only on the call that actually shows the tutorial.
        /// </summary>
        public static bool Show(String tutorialID) {
            if (!tutorialShown[tutorialID] && TutorialsActivated) {
                tutorialActions[tutorialID].Invoke();
                // The flag is set after the action has run, so each id shows at most once per
                // setup.
                tutorialShown[tutorialID] = true;
                return true;
            } else {
                return false;
            }
        }

        public static void SetUpTutorials() {
            // Most ids show a single box. "BattleStart", "ShootMove" and "Intro" instead call
            // methods that issue several ShowText calls in order. Each box gets an anchor and an
            // offset vector, with Vector2.Zero used for centred boxes and values such as
            // Vector2.One * 64 for corner boxes.
            tutorialActions = new Dictionary<String, Action>() {
                {"BattleStart", BattleStartTutorial},
                {"HitBorder", ()=>Engine.TextBoxManager.ShowText("Each soldier can only walk within their region for their turn.", TextBoxAnchor.Center, Vector2.Zero)},
                {"ShootMove", ShootTutorial},
                {"DashMove", ()=>Engine.TextBoxManager.ShowText("DASHING lets you sacrifice your turn to walk farther. When used, it re-centers the solider's walking region around their current position and expands it. You can press "+SelectButton+" to confirm or "+CancelButton+" to cancel.", TextBoxAnchor.TopRight, Vector2.One*64)},
                {"OverwatchMove", ()=>Engine.TextBoxManager.ShowText("OVERWATCH places your solider into a defensive state. Instead of attacking, the solider waits for an enemy to move within their line of sight on the opponent's turn. There is a small aim penalty attacking during OVERWATCH, however. You can press "+SelectButton+" to confirm or "+CancelButton+" to cancel.", TextBoxAnchor.TopRight, Vector2.One*64)},
                {"GrenadeMove", ()=>Engine.TextBoxManager.ShowText("GRENADES can be thrown to damage multiple enemies at once and destroy terrain and cover. You can position the grenade using "+WalkControls+". You can press "+SelectButton+" to throw the grenade or "+CancelButton+" to cancel.", TextBoxAnchor.TopRight, Vector2.One*64)},
                {"CheckStats", ()=>Engine.TextBoxManager.ShowText("For future reference, while selecting your enemy target, you can hold "+CheckButton+" to see a breakdown of how the current aiming percentage is calculated. This can be useful for learning how to position your soliders to your advantage.", TextBoxAnchor.Center, Vector2.Zero)},
                {"Promotion", ()=>Engine.TextBoxManager.ShowText("If you kill an enemy during a mission, the solider that kills it will recieve a promotion. Promotions give a soldier Promotion Points, which can be used to upgrade a soldier after a battle. A soldier can only recieve one promotion per battle.", TextBoxAnchor.Center, Vector2.Zero)},
                {"ChangeSoldier", ()=>Engine.TextBoxManager.ShowText("During your turn, you can switch between active soldiers by using "+SoldierButtons+".", TextBoxAnchor.Center, Vector2.Zero)},
                {"Cover", ()=>Engine.TextBoxManager.ShowText("As your soldier walks around, cover is indicated by shields or half-shields. If you are behind cover from the direction of an enemy, their chances of hitting you are significantly decreased.", TextBoxAnchor.Center, Vector2.Zero)},
                {"NoShoot", ()=>Engine.TextBoxManager.ShowText("Shooting is the main way of attacking enemies. However, this soldier does not have any enemies currently in sight. Try shooting when a speech bubble indicator appears over an enemy's head. For now press " + CancelButton + " to cancel.", TextBoxAnchor.Center, Vector2.Zero)},
                {"Intro", IntroductionTutorial},
                {"Barracks", ()=>Engine.TextBoxManager.ShowText("In the barracks, you can view all your soldiers, hire new ones, or promote them with Promotion Points earned on missions.", TextBoxAnchor.Center, Vector2.Zero)},
                {"SituationRoom", ()=>Engine.TextBoxManager.ShowText("In the situation room, you can see the status of all the countries. Some countries are part of the YCOM project and will contribute their income, these are bright on the menu. You can recruit more countries to join YCOM, but it will cost you. You must also handle the panic level of each country. If a country becomes too panicked, THEY WILL BE GONE AND YOU WILL CRY.", TextBoxAnchor.Center, Vector2.Zero)},
                {"ResearchLabs", ()=>Engine.TextBoxManager.ShowText("In the research labs, you can research new weapons and upgrades. Some research is free, while other research will cost you. You can only research one thing at a time, so plan accordingly. Some research projects can only be unlocked after other projects.", TextBoxAnchor.Center, Vector2.Zero)},
                {"Workshop", ()=>Engine.TextBoxManager.ShowText("In the workshop, you can build weapons or upgrades you have researched from the labs.", TextBoxAnchor.Center, Vector2.Zero)},
                {"Mission", ()=>Engine.TextBoxManager.ShowText("Before you start your mission, be sure to organize and equip your soldiers. Only five can accompany you on a mission.", TextBoxAnchor.Center, Vector2.Zero)}
            };
            // Every id starts as not shown. Rebuilding this dictionary is what resets the
            // tutorials when setup runs again.
            tutorialShown = new Dictionary<string, bool>();
            foreach (var key in tutorialActions.Keys) {
                tutorialShown.Add(key, false);
            }
        }

        /// <summary>
        /// Used for the "Intro" id. It shows two boxes, and the second names the menu controls of
        /// the current scheme.
        /// </summary>
        public static void IntroductionTutorial() {
            Engine.TextBoxManager.ShowText("Here at headquaters, you manage the anti-alien defense force. You should prepare your soldiers for battle, and then scan for the world for alien activity. When aliens arrive, you can confront them, or ignore them if they seem too powerful. Your goal is to take down the alien leader, who will show up in a boss mission.", TextBoxAnchor.Center, Vector2.Zero);
            Engine.TextBoxManager.ShowText("Use " + SelectControls + " to navigate the menu, " + SelectButton + " to select and " + CancelButton + " to cancel. To pause the game and access the menu, press " + MenuButton + ".", TextBoxAnchor.Center, Vector2.Zero);
        }

        /// <summary>
        /// Used for the "BattleStart" id. It shows six boxes, with the anchors changing between
        /// centre, top-left, bottom-left and top-right as the text moves between parts of the
        /// battle screen.
        /// </summary>
        public static void BattleStartTutorial() {
            Engine.TextBoxManager.ShowText("This is an alien battle. You must defeat all the aliens to win.", TextBoxAnchor.Center, Vector2.Zero);
            Engine.TextBoxManager.ShowText("Each soldier on your team gets a turn. You must complete your soldier's move before their timer runs out.", TextBoxAnchor.TopLeft, Vector2.One*64);
            Engine.TextBoxManager.ShowText("The current solider's name and basic information appears down here.", TextBoxAnchor.BottomLeft, new Vector2(64, 128));
            Engine.TextBoxManager.ShowText("During your soldier's turn you can walk around using " + WalkControls + ".", TextBoxAnchor.Center, Vector2.Zero);
            Engine.TextBoxManager.ShowText("In addition to walking, each solider may make one move during their turn. These four icons represent the moves you can make.", TextBoxAnchor.TopRight, Vector2.One * 64);
            Engine.TextBoxManager.ShowText("You can use the " + SelectControls + " to choose which move you want to make, and press " + SelectButton + " to confirm that choice. You can use "+CancelButton+" to cancel any choice.", TextBoxAnchor.TopRight, Vector2.One*64);
        }

        /// <summary>
        /// Used for the "ShootMove" id. It shows four boxes, and the last is anchored bottom-right
        /// with the offset (32, 260).
        /// </summary>
        public static void ShootTutorial() {
            Engine.TextBoxManager.ShowText("SHOOTING is the main way to damage enemies.", TextBoxAnchor.Center, Vector2.Zero);
            Engine.TextBoxManager.ShowText("You can only shoot enemies that you are within range, and are visible to the current soldier. An enemy is visible if a solider can peek around their cover to make a direct line of sight with the enemy. Visible enemies are indicated with a speech bubble above them.", TextBoxAnchor.Center, Vector2.Zero);
            Engine.TextBoxManager.ShowText("Based on your cover, the enemy cover, and the surrounding terrain, you will have a certain percentage chance of a shot being successful.", TextBoxAnchor.Center, Vector2.Zero);
            Engine.TextBoxManager.ShowText("This box down here shows the statistics of shooting the currently selected enemy. You can use " + SelectControls + " to iterate through visible enemies. You can then press " + SelectButton + " to confirm your choice or " + CancelButton + " to cancel.", TextBoxAnchor.BottomRight, new Vector2(32,260));
        }

        /// <summary>
        /// Each getter reads Engine.UsingController every time it is called, so no result is
        /// cached. This one is used only by the "ChangeSoldier" text.
        /// </summary>
        public static string SoldierButtons {
            get {
                return Engine.UsingController ? "LB and RB" : "Q and E";
            }
        }
        /// <summary>
        /// Used in most texts that end with confirming a choice, including Intro, BattleStart and
        /// the dash, overwatch and grenade texts.
        /// </summary>
        public static string SelectButton {
            get {
                return Engine.UsingController ? "A" : "ENTER/Z";
            }
        }
        /// <summary>
        /// Used only in IntroductionTutorial.
        /// </summary>
        public static string MenuButton {
            get {
                return Engine.UsingController ? "START" : "F1";
            }
        }
        /// <summary>
        /// Usually paired with SelectButton. It appears alone in the "NoShoot" text.
        /// </summary>
        public static string CancelButton {
            get {
                return Engine.UsingController ? "B" : "ESC/X";
            }
        }
        /// <summary>
        /// Used only by the "CheckStats" text.
        /// </summary>
        public static string CheckButton {
            get {
                return Engine.UsingController ? "Y" : "I";
            }
        }
        /// <summary>
        /// Used by the "GrenadeMove" text and by BattleStartTutorial.
        /// </summary>
        public static string WalkControls {
            get {
                return Engine.UsingController ? "LEFT-STICK" : "WASD";
            }
        }
        /// <summary>
        /// Names the controls for choosing among options, used by IntroductionTutorial,
        /// BattleStartTutorial and ShootTutorial.
        /// </summary>
        public static string SelectControls {
            get {
                return Engine.UsingController ? "D-PAD" : "ARROW KEYS";
            }
        }
    }
}
