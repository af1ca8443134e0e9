/*
 * Holds one player's saved progress: attribute, gold and experience totals, level progress,
 * difficulty, chosen and unlocked weapons, and scores per level. The Add methods clamp their
 * results, gold and experience at 0 and attributes at 1. SaveData and LoadData write and read the
 * fields as a fixed binary sequence and must keep the same order. Reset restores the starting
 * values with one melee and one ranged weapon unlocked.
 */
using System.IO;
using Engine;
using Engine.Games.Action;

namespace Dungeons
{
	public class CProfileData : CCommonProfileData
	{
        // Array with score per level.
        private int[] mLevelScores;

		// Unlocked levels.  The next level to play, so 1 indicates level 0 has not been played.
        public int UnlockedLevels
        {
            get;
            set;
        }

        // The difficulty that the player chose when starting the game.
        public int Difficulty
        {
            get;
            set;
        }

        // Last selected melee weapon.
        public string MeleeWeapon
        {
            get;
            set;
        }

        // Last selected ranged weapon.
        public string RangedWeapon
        {
            get;
            set;
        }

        // Current amount of gold.
        public int Gold
        {
            get;
            private set;
        }

        // Current amount of xp.
        public int ExperiencePoints
        {
            get;
            private set;
        }

        // Current strength value.
        public int Strength
        {
            get;
            private set;
        }

        // Current endurance value.
        public int Endurance
        {
            get;
            private set;
        }

        // Current agility value.
        public int Agility
        {
            get;
            private set;
        }

        // Dictionary of unlocked melee weapons.
		private CDictionary<string, bool> mUnlockedMeleeWeapons;

        // Dictionary of unlocked ranged weapons.
		private CDictionary<string, bool> mUnlockedRangedWeapons;

		// Constructor.
        public CProfileData(string userName)
            : base(userName)
		{
            // The score array is set to null before Reset, so Reset finds no array to zero. The
            // array only appears through InitLevelScores or LoadData.
            mLevelScores = null;
            Reset();
		}

        /// <summary>
        /// Defaults set every attribute to 1 and choose the starting melee and ranged weapons, each
        /// added to its unlock set so it starts unlocked. An existing score array keeps its length,
        /// but every entry becomes 0.
        /// </summary>
        public void Reset()
        {
            UnlockedLevels = 1;
            Difficulty = 0;
            MeleeWeapon = "Hatchet";    // Initial weapon.
            RangedWeapon = "None";      // None.
            Gold = 0;
            ExperiencePoints = 0;
            Strength = 1;
            Endurance = 1;
            Agility = 1;
            mUnlockedMeleeWeapons = new CDictionary<string, bool>();
            mUnlockedRangedWeapons = new CDictionary<string, bool>();
            mUnlockedMeleeWeapons.Add(MeleeWeapon, true);
            mUnlockedRangedWeapons.Add(RangedWeapon, true);
            if (mLevelScores != null)
            {
                for (int i = 0; i < mLevelScores.Length; i++)
                {
                    mLevelScores[i] = 0;
                }
            }
        }

        /// <summary>
        /// Clamps at 0: with 30 gold, AddGold(-50) leaves 0 rather than -20.
        /// </summary>
        public void AddGold(int amount)
        {
            Gold = CMath.Max(Gold + amount, 0);
        }

        public void AddExperiencePoints(int points)
        {
            ExperiencePoints = CMath.Max(ExperiencePoints + points, 0);
        }

        /// <summary>
        /// Attributes never fall below 1, which matches the setup menu's spinner index being the
        /// attribute minus one.
        /// </summary>
        public void AddStrength(int increment)
        {
            Strength = CMath.Max(Strength + increment, 1);
        }

        public void AddEndurance(int increment)
        {
            Endurance = CMath.Max(Endurance + increment, 1);
        }

        public void AddAgility(int increment)
        {
            Agility = CMath.Max(Agility + increment, 1);
        }

        /// <summary>
        /// Null or empty names are ignored, and the ContainsKey check keeps a name from being added
        /// twice.
        /// </summary>
        public void UnlockMeleeWeapon(string name)
        {
            if (!string.IsNullOrEmpty(name) && !mUnlockedMeleeWeapons.ContainsKey(name))
            {
                mUnlockedMeleeWeapons.Add(name, true);
            }
        }

        /// <summary>
        /// Null or empty names always count as locked.
        /// </summary>
        public bool IsMeleeWeaponUnlocked(string name)
        {
            return !string.IsNullOrEmpty(name) && mUnlockedMeleeWeapons.ContainsKey(name);
        }

        public void UnlockRangedWeapon(string name)
        {
            if (!string.IsNullOrEmpty(name) && !mUnlockedRangedWeapons.ContainsKey(name))
            {
                mUnlockedRangedWeapons.Add(name, true);
            }
        }

        public bool IsRangedWeaponUnlocked(string name)
        {
            return !string.IsNullOrEmpty(name) && mUnlockedRangedWeapons.ContainsKey(name);
        }

        /// <summary>
        /// True only when the database knows the selected ranged weapon name.
        /// </summary>
        public bool IsRangedWeaponValid()
        {
            return CDatabase.Singleton.GetWeaponParams(RangedWeapon) != null;
        }

        /// <summary>
        /// A count of zero or less is ignored. A different count replaces the array and loses the
        /// earlier scores, while the same count keeps them.
        /// </summary>
        public void InitLevelScores(int levelCount)
        {
            // Create the array.
            if (levelCount > 0)
            {
                if (mLevelScores == null || mLevelScores.Length != levelCount)
                {
                    mLevelScores = new int[levelCount];
                }
            }
        }

        /// <summary>
        /// Indices outside the array, or calls made before any array exists, are ignored.
        /// </summary>
        public void SetLevelScore(int levelIndex, int score)
        {
            if (mLevelScores != null && levelIndex >= 0 && levelIndex < mLevelScores.Length)
            {
                mLevelScores[levelIndex] = score;
            }
        }

		/// <summary>
		/// Layout: five stat ints, UnlockedLevels, Difficulty, the melee and ranged names, the two
		/// unlock lists each as a count followed by names, then the score count and the scores.
		/// LoadData reads the same sequence, so any change here needs the same change there.
		/// </summary>
		protected override void SaveData(BinaryWriter writer)
		{
            if (writer != null)
            {
                // Stats.
                writer.Write(Gold);
                writer.Write(ExperiencePoints);
                writer.Write(Strength);
                writer.Write(Endurance);
                writer.Write(Agility);

                // Player progress.
                writer.Write(UnlockedLevels);

                // Difficulty.
                writer.Write(Difficulty);

                // Selected weapons.
                writer.Write(MeleeWeapon);
                writer.Write(RangedWeapon);

                // Save unlocked weapons.
                SaveUnlockedWeapons(writer, mUnlockedMeleeWeapons);
                SaveUnlockedWeapons(writer, mUnlockedRangedWeapons);

                // Level scores.
                writer.Write(mLevelScores != null ? mLevelScores.Length : 0);
                // A missing array is written as a count of 0 with no entries.
                for (int i = 0; mLevelScores != null && i < mLevelScores.Length; i++)
                {
                    writer.Write(mLevelScores[i]);
                }
            }
		}

        /// <summary>
        /// Only the keys are written. Every stored value is true, and loading restores them as
        /// true.
        /// </summary>
        private void SaveUnlockedWeapons(BinaryWriter writer, CDictionary<string, bool> dict)
        {
            if (writer != null && dict != null)
            {
                CArray<string> keys = dict.GetKeys();
                int weaponCount = keys.Size;
                writer.Write(weaponCount);
                for (int i = 0; i < weaponCount; i++)
                {
                    writer.Write(keys.Get(i));
                }
            }
        }

		/// <summary>
		/// Sets the fields directly instead of through the Add methods, so stored values are taken
		/// without clamping.
		/// </summary>
		protected override void LoadData(BinaryReader reader)
		{
            if (reader != null)
            {
                // Stats.
                Gold = reader.ReadInt32();
                ExperiencePoints = reader.ReadInt32();
                Strength = reader.ReadInt32();
                Endurance = reader.ReadInt32();
                Agility = reader.ReadInt32();

                // Level progress.
                UnlockedLevels = reader.ReadInt32();

                // Difficulty.
                Difficulty = reader.ReadInt32();

                // Selected weapons.
                MeleeWeapon = reader.ReadString();
                RangedWeapon = reader.ReadString();

                // Unlocked weapons.
                LoadUnlockedWeapons(reader, mUnlockedMeleeWeapons);
                LoadUnlockedWeapons(reader, mUnlockedRangedWeapons);

                // Level scores.
                int levelCount = reader.ReadInt32();
                // A count of 0 leaves no array, which matches how SaveData writes a missing one.
                mLevelScores = levelCount > 0 ? new int[levelCount] : null;
                for (int i = 0; i < levelCount; i++)
                {
                    mLevelScores[i] = reader.ReadInt32();
                }
            }
		}

        /// <summary>
        /// Clears the set first, so the loaded names replace the Reset defaults instead of adding
        /// to them.
        /// </summary>
        private void LoadUnlockedWeapons(BinaryReader reader, CDictionary<string, bool> dict)
        {
            if (reader != null && dict != null)
            {
                dict.Clear();
                int weaponCount = reader.ReadInt32();
                for (int i = 0; i < weaponCount; i++)
                {
                    dict.Add(reader.ReadString(), true);
                }
            }
        }

        /// <summary>
        /// Sum of all level scores, or 0 when no array exists.
        /// </summary>
        public int GetTotalScore()
        {
            int result = 0;
            if (mLevelScores != null)
            {
                for (int i = 0; i < mLevelScores.Length; i++)
                {
                    result += mLevelScores[i];
                }
            }
            return result;
        }
	}
}
