/*
 * Describes one saved-game folder. Init derives the region folder, level.dat, saved.chk and
 * screen.png paths under it and takes the game type from the parent folder's name. When level.dat
 * exists, Init also reads its write time and an optional MobType from its NBT data. Both
 * constructors run Init, and Delete runs it again after removing the folder. Two instances are
 * equal when their paths print the same string.
 */
using System;
using System.IO;
using LibNbt;
using LibNbt.Tags;

namespace Assets.Scripts.Tools.FileProcessing
{
    public class SavedGame
    {
        public SavedGame(string path, string gameName)
            : this(new DirectoryInfo(path), gameName)
        {
        }

        public SavedGame(DirectoryInfo path, string gameName)
        {
            Path = path;
            GameName = gameName;

            Init();
        }

        public override int GetHashCode()
        {
            return Path != null ? Path.ToString().GetHashCode() : 0;
        }

        public void Init()
        {
            RegionDirectory = new DirectoryInfo(System.IO.Path.Combine(Path.ToString(), "region"));
            LevelFile = new FileInfo(System.IO.Path.Combine(Path.ToString(), "level.dat"));
            SavedChunks = new FileInfo(System.IO.Path.Combine(Path.ToString(), "saved.chk"));
            Screenshot = new FileInfo(System.IO.Path.Combine(Path.ToString(), "screen.png"));

            // A folder whose parent is named Creative is a Creative game, and any other existing
            // folder is Survival; when the folder is missing, GameType keeps its previous value.
            if (Path.Exists)
            {
                GameType = Path.Parent.Name == "Creative" ? GameType.Creative : GameType.Survival;
            }

            if (LevelFile.Exists)
            {
                DateTime = LevelFile.LastWriteTime;

                var fileContents = new FileContents(File.ReadAllBytes(LevelFile.FullName), Vector2i.Zero);
                var fileProcessor = new NbtFileProcessor();
                fileProcessor.LoadFile(fileContents.Contents, true);
                var nbtFile = fileProcessor.NbtFiles[Vector2i.Zero];

                // Without a Data/MobType int tag, MobType keeps its previous value, which is the
                // enum default on the first run.
                if (nbtFile.Contains<NbtInt>("//Data/MobType"))
                {
                    MobType = (MobType)((NbtInt)nbtFile.Query<NbtInt>("//Data/MobType")).Value;
                }
            }
        }

        public bool Exists { get { return Path.Exists; } }
        public bool IsCorrect { get { return RegionDirectory.Exists && LevelFile.Exists; } }

        /// <summary>
        /// Same test as IsCorrect, for a folder that has no SavedGame instance yet: both the region
        /// folder and level.dat must exist.
        /// </summary>
        public static bool CheckIsCorrect(DirectoryInfo directoryInfo)
        {
            var levelFile = new FileInfo(System.IO.Path.Combine(directoryInfo.ToString(), "level.dat"));
            var regionDirectory = new DirectoryInfo(System.IO.Path.Combine(directoryInfo.ToString(), "region"));

            return regionDirectory.Exists && levelFile.Exists;
        }

        public FileInfo LevelFile { get; private set; }
        public FileInfo SavedChunks { get; private set; }
        public DirectoryInfo Path { get; private set; }
        public string GameName { get; set; }
        public DirectoryInfo RegionDirectory { get; private set; }
        public DateTime DateTime { get; private set; }
        public GameType GameType { get; private set; }
        public MobType MobType { get; private set; }
        public FileInfo Screenshot { get; private set; }

        public void Delete()
        {
            // Removes the folder recursively; Init then rebuilds the file objects so that Exists
            // and IsCorrect report the deleted state.
            Path.Delete(true);
            Init();
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((SavedGame)obj);
        }

        protected bool Equals(SavedGame other)
        {
            return Equals(Path.ToString(), other.Path.ToString());
        }

        public override string ToString()
        {
            return Path.ToString();
        }
    }
}
