/*
 * Holds the combat stats for each difficulty as two shared instances and points Settings at the
 * active one. HardConstants keeps the same fields but sets tougher values in its constructor. Code
 * reads stats through Constants.Settings, so toggling changes every later read.
 */
namespace YCOM.HQ.Stats
{
    public class Constants
    {
        public static Constants Settings;

        public static Constants NormalSettings = new Constants();
        public static Constants HardSettings = new HardConstants();

        /// <summary>
        /// Compares references, so any Settings other than NormalSettings switches back to Normal.
        /// </summary>
        public static void ToggleGameDifficulty()
        {
            if (Settings == NormalSettings)
                Settings = HardSettings;
            else
                Settings = NormalSettings;
        }

        /// <summary>
        /// Static field initializers run before this body, so NormalSettings already exists when it
        /// is assigned.
        /// </summary>
        static Constants()
        {
           Settings = NormalSettings;
        }

        public string GameDifficulty = "Normal";

        public int GruntAttack = 3;
        public int GruntHealth = 5;
        public int AngryHealth = 8;
        public int AngryAttack = 5;
        public int AngryWalkDistanceWithAttack = 6;

        public int HulkHealth = 22;
        public int HulkAttack = 10;
        public int HulkWalkDistance = 7;

        public int SuperGruntHealth = 9;
        public int SuperGruntAttack = 6;

        public int BossAttack = 12;
        public int BossHealth = 25;
        public int BossAim = 60;
    }
    public class HardConstants : Constants
    {
        public HardConstants()
        {
            GameDifficulty = "Hardcore";

            GruntAttack = 4;
            GruntHealth = 6;
            AngryHealth = 12;
            AngryAttack = 8;
            AngryWalkDistanceWithAttack = 10;

            HulkHealth = 36;
            HulkAttack = 14;
            HulkWalkDistance = 8;

            SuperGruntHealth = 14;
            SuperGruntAttack = 10;

            BossAttack = 20;
            BossHealth = 40;
            BossAim = 75;
        }
    }
}
