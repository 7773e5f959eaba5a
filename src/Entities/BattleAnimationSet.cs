/*
 * Builds the battle animations for a character, loading every pose from one texture chosen by
 * character and tagging each animation with its BattleAnimation value as an int. Typed wrappers
 * then forward that enum to the base class as the same int.
 */
using YCOM.Support;

namespace YCOM.Entities
{
	public class BattleAnimationSet : AnimationSet
	{
		public BattleAnimationSet(AnimationCharacter a)
		{
			switch (a)
			{
				case AnimationCharacter.Soldier:
				// The default label shares the Soldier branch, so any character value other than
				// Alien gets the player texture.
				default:
					animations.Add(new Animation(TextureBin.GetTexture("player1Battle"), 1, 16, 10, (int)(BattleAnimation.BehindFull)));
					animations.Add(new Animation(TextureBin.GetTexture("player1Battle"), 1, 16, 10, (int)(BattleAnimation.BehindHalf)));
                    animations.Add(new Animation(TextureBin.GetTexture("player1Battle"), 1, 16, 10, (int)(BattleAnimation.Open)));
                    // Shoot is the one entry with different numbers (2 and 5 rather than 1 and
                    // 10), for both characters.
                    animations.Add(new Animation(TextureBin.GetTexture("player1Battle"), 2, 16, 5, (int)(BattleAnimation.Shoot)));
                    animations.Add(new Animation(TextureBin.GetTexture("player1Battle"), 1, 16, 10, (int)(BattleAnimation.Hit)));
                    animations.Add(new Animation(TextureBin.GetTexture("player1Battle"), 1, 16, 10, (int)(BattleAnimation.Dead)));
                    animations.Add(new Animation(TextureBin.GetTexture("player1Battle"), 1, 16, 10, (int)(BattleAnimation.Miss)));
					break;
				// The Alien branch adds the same seven poses in the same order as the soldier,
				// differing only in texture.
				case AnimationCharacter.Alien:
					animations.Add(new Animation(TextureBin.GetTexture("enemy1Battle"), 1, 16, 10, (int)(BattleAnimation.BehindFull)));
					animations.Add(new Animation(TextureBin.GetTexture("enemy1Battle"), 1, 16, 10, (int)(BattleAnimation.BehindHalf)));
					animations.Add(new Animation(TextureBin.GetTexture("enemy1Battle"), 1, 16, 10, (int)(BattleAnimation.Open)));
					animations.Add(new Animation(TextureBin.GetTexture("enemy1Battle"), 2, 16, 5, (int)(BattleAnimation.Shoot)));
					animations.Add(new Animation(TextureBin.GetTexture("enemy1Battle"), 1, 16, 10, (int)(BattleAnimation.Hit)));
					animations.Add(new Animation(TextureBin.GetTexture("enemy1Battle"), 1, 16, 10, (int)(BattleAnimation.Dead)));
					animations.Add(new Animation(TextureBin.GetTexture("enemy1Battle"), 1, 16, 10, (int)(BattleAnimation.Miss)));
					break;
			}
		}

		/// <summary>
		/// Both wrappers cast the enum to int, matching the ids given to the animations in the
		/// constructor.
		/// </summary>
		public void SetDefaultAnimation(BattleAnimation b)
		{
			base.SetDefaultAnimation((int)(b));
		}

		public void SetTemporaryAnimation(BattleAnimation b, int timer, bool resetOnEnd = false)
		{
			base.SetTemporaryAnimation((int)(b), timer, resetOnEnd);
		}
	}
}
