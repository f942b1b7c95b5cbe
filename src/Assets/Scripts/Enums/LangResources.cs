/*
 * Keys of the game's texts. The upper-case members of Common, CreateRoomWnd, MainMenu,
 * MultiPlayerWnd and MultiplayerGame are passed to Language.Get and have its key form
 * "Class_MEMBER" (as Language.Get("MainMenu_LOADING") elsewhere); the others are used as they are
 * and hold their own name.
 */
namespace Assets.Scripts.Enums
{
    /// <summary>
    /// The members are const strings, so their values are compiled into each caller. A changed
    /// value only reaches code that is rebuilt against it.
    /// </summary>
    public static class LangResources
    {
        /// <summary>
        /// Each value equals its member name exactly, so the text table needs entries stored under
        /// these exact strings.
        /// </summary>
        public static class BanMessages
        {
            public const string AbuseReported = "AbuseReported";
            public const string BadWords = "BadWords";
            public const string BadWordsInName = "BadWordsInName";
            public const string InappropriateBehavior = "InappropriateBehavior";
        }

        /// <summary>
        /// Every value here repeats its member name, so the key is the exact spelling of the
        /// member.
        /// </summary>
        public static class Blocks
        {
            public const string Asphalt = "Asphalt";
            public const string Bale = "Bale";
            public const string Bed = "Bed";
            /// <summary>
            /// Equal to Items.Bed, so both resolve to the same key and cannot get different texts.
            /// </summary>
            public const string BedRock = "BedRock";
            public const string BigBricks = "BigBricks";
            public const string BigStoneBricks = "BigStoneBricks";
            public const string BlackBricks = "BlackBricks";
            public const string BlackRock = "BlackRock";
            public const string BookShelf = "BookShelf";
            /// <summary>
            /// BrickBlock, BigBricks and the other brick members are separate keys, and each needs
            /// its own text.
            /// </summary>
            public const string BrickBlock = "BrickBlock";
            public const string BronzePlate = "BronzePlate";
            public const string Cactus = "Cactus";
            public const string Carrot = "Carrot";
            public const string CellDoor = "CellDoor";
            public const string Chest = "Chest";
            public const string ChiseledSandstone = "ChiseledSandstone";
            public const string Clay = "Clay";
            public const string Coal = "Coal";
            public const string CobbleStone = "CobbleStone";
            public const string Crops = "Crops";
            public const string DalleRed = "DalleRed";
            public const string DarkBricks = "DarkBricks";
            public const string DecoratedStone = "DecoratedStone";
            public const string DiamondBlock = "DiamondBlock";
            public const string DiamondOre = "DiamondOre";
            public const string Dirt = "Dirt";
            public const string DirtRoad = "DirtRoad";
            public const string DirtWithGrassBlock = "DirtWithGrassBlock";
            public const string Dispenser = "Dispenser";
            public const string DoubleSlab = "DoubleSlab";
            public const string Emerald = "Emerald";
            public const string ExtrudedBricks = "ExtrudedBricks";
            public const string Farmland = "Farmland";
            public const string Fence = "Fence";
            public const string Flower = "Flower";
            public const string Furnace = "Furnace";
            /// <summary>
            /// A separate key from Furnace, so both forms need an entry.
            /// </summary>
            public const string FurnaceActive = "FurnaceActive";
            public const string Glass = "Glass";
            public const string GlowStone = "GlowStone";
            public const string Gold = "Gold";
            public const string GoldBlock = "GoldBlock";
            public const string Grass = "Grass";
            public const string Gravel = "Gravel";
            public const string Ice = "Ice";
            public const string InlaidBrick = "InlaidBrick";
            public const string InlaidMarble = "InlaidMarble";
            public const string Iron = "Iron";
            public const string IronBlock = "IronBlock";
            public const string IronDoor = "IronDoor";
            /// <summary>
            /// A separate key from IronDoor; IronDoor itself equals Items.IronDoor.
            /// </summary>
            public const string IronDoorOpen = "IronDoorOpen";
            public const string IronTrapDoor = "IronTrapDoor";
            public const string JukeBox = "JukeBox";
            public const string JungleLeaves = "JungleLeaves";
            public const string Ladder = "Ladder";
            public const string LanternPumpkin = "LanternPumpkin";
            public const string LapisBlock = "LapisBlock";
            public const string LapisOre = "LapisOre";
            public const string Lava = "Lava";
            public const string Leaves = "Leaves";
            public const string LightGrayBricks = "LightGrayBricks";
            public const string MalachiteBlock = "MalachiteBlock";
            public const string Marble = "Marble";
            public const string Melon = "Melon";
            public const string MelonStem = "MelonStem";
            public const string MetalContainer = "MetalContainer";
            public const string MossStone = "MossStone";
            /// <summary>
            /// The digit is part of the key, so this differs from MossStone.
            /// </summary>
            public const string MossStone2 = "MossStone2";
            /// <summary>
            /// MossyBrick and StoneBrickMossy are different strings and so different keys.
            /// </summary>
            public const string MossyBrick = "MossyBrick";
            public const string NetherBrick = "NetherBrick";
            public const string NetherRack = "NetherRack";
            public const string NoteBlock = "NoteBlock";
            public const string Obsidian = "Obsidian";
            public const string Onyx = "Onyx";
            public const string PavingSandStone = "PavingSandStone";
            public const string PavingStone = "PavingStone";
            public const string Potato = "Potato";
            public const string Pumpkin = "Pumpkin";
            public const string PumpkinStem = "PumpkinStem";
            public const string RedStoneOre = "RedStoneOre";
            public const string ReliefStone = "ReliefStone";
            public const string Sand = "Sand";
            public const string SandStone = "SandStone";
            public const string Slab = "Slab";
            public const string Snow = "Snow";
            public const string SnowBlock = "SnowBlock";
            public const string SoulSand = "SoulSand";
            public const string Sponge = "Sponge";
            public const string SteelPlate = "SteelPlate";
            /// <summary>
            /// StillLava and Lava are separate keys, as are StillWater and Water below.
            /// </summary>
            public const string StillLava = "StillLava";
            public const string StillWater = "StillWater";
            public const string StoneBlock = "StoneBlock";
            public const string StoneBrick = "StoneBrick";
            public const string StoneBrickMossy = "StoneBrickMossy";
            public const string StonePlate = "StonePlate";
            public const string StoneTile = "StoneTile";
            public const string StoneWork = "StoneWork";
            public const string Tabling = "Tabling";
            public const string Tile = "Tile";
            public const string TntBlock = "TntBlock";
            public const string Torch = "Torch";
            public const string Wallpaper = "Wallpaper";
            public const string Water = "Water";
            public const string Wood = "Wood";
            public const string WoodenDoor = "WoodenDoor";
            /// <summary>
            /// WoodenDoor and WoodenDoorOpen differ from Items.WoodDoor, so these do not share its
            /// text.
            /// </summary>
            public const string WoodenDoorOpen = "WoodenDoorOpen";
            public const string WoodenPlanks = "WoodenPlanks";
            public const string WoodenPlanksJungle = "WoodenPlanksJungle";
            public const string WoodenPlanksPine = "WoodenPlanksPine";
            public const string WoodenTrapDoor = "WoodenTrapDoor";
            public const string Wool = "Wool";
            public const string WoolBrown = "WoolBrown";
            public const string WoolRed = "WoolRed";
            public const string WoolYellow = "WoolYellow";
            public const string WorkBench = "WorkBench";
        }

        /// <summary>
        /// Prefixed keys take the form class name, underscore, member. For example, CANCEL becomes
        /// "Common_CANCEL", which is a different key from Windows.Cancel ("Cancel").
        /// </summary>
        public static class Common
        {
            public const string CANCEL = "Common_CANCEL";
        }

        /// <summary>
        /// Each value is "CreateRoomWnd_" followed by the member name, e.g. START gives
        /// "CreateRoomWnd_START". A new member has to follow the same form.
        /// </summary>
        public static class CreateRoomWnd
        {
            public const string BACK = "CreateRoomWnd_BACK";
            public const string CREATE_ROOM = "CreateRoomWnd_CREATE_ROOM";
            public const string ENTER_ROOM_NAME = "CreateRoomWnd_ENTER_ROOM_NAME";
            public const string ENTER_ROOM_PASS = "CreateRoomWnd_ENTER_ROOM_PASS";
            public const string SELECT_SAVED_ROOM = "CreateRoomWnd_SELECT_SAVED_ROOM";
            public const string START = "CreateRoomWnd_START";
        }

        /// <summary>
        /// Unprefixed: each value is only the member name, without "Errors_".
        /// </summary>
        public static class Errors
        {
            public const string CreateRoomFailed = "CreateRoomFailed";
            public const string CreateRoomFailedExist = "CreateRoomFailedExist";
            public const string CreateRoomFailedNameContainsBadWord = "CreateRoomFailedNameContainsBadWord";
            public const string CreateRoomFailedNameContainsForbiddenCharacters = "CreateRoomFailedNameContainsForbiddenCharacters";
            public const string CreateRoomFailedNameIsTooLong = "CreateRoomFailedNameIsTooLong";
            public const string EnterRoomFailed = "EnterRoomFailed";
            public const string EnterRoomFailedWrongPassword = "EnterRoomFailedWrongPassword";
            public const string Error = "Error";
            public const string ErrorConnection = "ErrorConnection";
            public const string ErrorConnectionLost = "ErrorConnectionLost";
            public const string ErrorLoginBadWord = "ErrorLoginBadWord";
            public const string ErrorLoginDeviceIdBlacklisted = "ErrorLoginDeviceIdBlacklisted";
            /// <summary>
            /// A key of its own next to ErrorLoginDeviceIdBlacklisted, so each of the two needs a
            /// separate entry.
            /// </summary>
            public const string ErrorLoginDeviceIdBlacklistedFormat = "ErrorLoginDeviceIdBlacklistedFormat";
            public const string ErrorLoginIpBlacklisted = "ErrorLoginIpBlacklisted";
            /// <summary>
            /// Like the device pair above, this and ErrorLoginIpBlacklisted are two distinct keys.
            /// </summary>
            public const string ErrorLoginIpBlacklistedFormat = "ErrorLoginIpBlacklistedFormat";
            public const string ErrorLoginNameForbidden = "ErrorLoginNameForbidden";
            public const string ErrorLoginNullPlayerName = "ErrorLoginNullPlayerName";
            public const string ErrorLoginTooLong = "ErrorLoginTooLong";
            public const string ErrorLoginUnknownError = "ErrorLoginUnknownError";
            public const string UploadFileFailed = "UploadFileFailed";
        }

        /// <summary>
        /// Seven keys here equal those in Blocks (Bed, Carrot, CellDoor, Coal, Fence, IronDoor,
        /// Potato). A block and the item of the same name therefore resolve to one string and share
        /// one text.
        /// </summary>
        public static class Items
        {
            public const string Bed = "Bed";
            public const string Bread = "Bread";
            public const string BucketEmpty = "BucketEmpty";
            public const string BucketLava = "BucketLava";
            public const string BucketMilk = "BucketMilk";
            public const string BucketWater = "BucketWater";
            public const string Carrot = "Carrot";
            public const string CellDoor = "CellDoor";
            public const string Coal = "Coal";
            /// <summary>
            /// The value repeats the member's spelling, so the text entry must be stored under
            /// "CookedChiken" as written; the same holds for RawChiken and RottenFlash.
            /// </summary>
            public const string CookedChiken = "CookedChiken";
            public const string CookedPorkchop = "CookedPorkchop";
            public const string CookedPotato = "CookedPotato";
            public const string DiamondAxe = "DiamondAxe";
            public const string DiamondBoots = "DiamondBoots";
            public const string DiamondChest = "DiamondChest";
            public const string DiamondHelmet = "DiamondHelmet";
            public const string DiamondHoe = "DiamondHoe";
            public const string DiamondIngot = "DiamondIngot";
            public const string DiamondLegs = "DiamondLegs";
            public const string DiamondPickAxe = "DiamondPickAxe";
            public const string DiamondShovel = "DiamondShovel";
            public const string DiamondSword = "DiamondSword";
            public const string Egg = "Egg";
            public const string Feather = "Feather";
            public const string Fence = "Fence";
            public const string GoldAxe = "GoldAxe";
            public const string GoldBoots = "GoldBoots";
            public const string GoldChest = "GoldChest";
            public const string GoldHelmet = "GoldHelmet";
            public const string GoldHoe = "GoldHoe";
            public const string GoldIngot = "GoldIngot";
            public const string GoldLegs = "GoldLegs";
            public const string GoldPickAxe = "GoldPickAxe";
            public const string GoldShovel = "GoldShovel";
            public const string GoldSword = "GoldSword";
            public const string IronAxe = "IronAxe";
            public const string IronBoots = "IronBoots";
            public const string IronChest = "IronChest";
            public const string IronDoor = "IronDoor";
            public const string IronHelmet = "IronHelmet";
            public const string IronHoe = "IronHoe";
            public const string IronIngot = "IronIngot";
            public const string IronLegs = "IronLegs";
            public const string IronPickAxe = "IronPickAxe";
            public const string IronShovel = "IronShovel";
            public const string IronSword = "IronSword";
            public const string Leather = "Leather";
            public const string LeatherBoots = "LeatherBoots";
            public const string LeatherChest = "LeatherChest";
            public const string LeatherHelmet = "LeatherHelmet";
            public const string LeatherLegs = "LeatherLegs";
            public const string MelonSeeds = "MelonSeeds";
            public const string MobSpawner = "MobSpawner";
            public const string PoisonousPotato = "PoisonousPotato";
            public const string Potato = "Potato";
            public const string PumpkinSeeds = "PumpkinSeeds";
            public const string RawBeef = "RawBeef";
            public const string RawChiken = "RawChiken";
            public const string RawPorkchop = "RawPorkchop";
            public const string RottenFlash = "RottenFlash";
            public const string Seeds = "Seeds";
            public const string Shears = "Shears";
            public const string Silk = "Silk";
            public const string SpiderEye = "SpiderEye";
            public const string Steak = "Steak";
            public const string Stick = "Stick";
            public const string StoneAxe = "StoneAxe";
            public const string StoneHoe = "StoneHoe";
            public const string StonePickAxe = "StonePickAxe";
            public const string StoneShovel = "StoneShovel";
            public const string StoneSword = "StoneSword";
            public const string Wheat = "Wheat";
            public const string WoodAxe = "WoodAxe";
            /// <summary>
            /// "WoodDoor" differs from the block keys "WoodenDoor" and "WoodenDoorOpen".
            /// </summary>
            public const string WoodDoor = "WoodDoor";
            public const string WoodHoe = "WoodHoe";
            public const string WoodPickAxe = "WoodPickAxe";
            public const string WoodShovel = "WoodShovel";
            public const string WoodSword = "WoodSword";
        }

        /// <summary>
        /// The prefix is the class name, giving "MainMenu_LOADING".
        /// </summary>
        public static class MainMenu
        {
            public const string LOADING = "MainMenu_LOADING";
        }

        /// <summary>
        /// Unprefixed keys, each equal to its member name.
        /// </summary>
        public static class Messages
        {
            public const string ChoosePlayer = "ChoosePlayer";
            public const string CreateWorldInSingleFirst = "CreateWorldInSingleFirst";
            public const string CriticalUpdateAvailable = "CriticalUpdateAvailable";
            public const string DeleteRoomConfirm = "DeleteRoomConfirm";
            public const string DoYouLikeWorld = "DoYouLikeWorld";
            public const string EnglishOnly = "EnglishOnly";
            public const string EnterNameInput = "EnterNameInput";
            public const string EnterNameLabel = "EnterNameLabel";
            public const string EnterNameMessage = "EnterNameMessage";
            /// <summary>
            /// EnterPassword and EnterPasswordInput are two keys, and so are EnterNameInput,
            /// EnterNameLabel and EnterNameMessage.
            /// </summary>
            public const string EnterPassword = "EnterPassword";
            public const string EnterPasswordInput = "EnterPasswordInput";
            public const string EnterReportDescr = "EnterReportDescr";
            public const string EnterWorldName = "EnterWorldName";
            public const string NoMessagesFromPlayer = "NoMessagesFromPlayer";
            /// <summary>
            /// OverwriteRoom and OverwriteRoomConfirm are separate keys.
            /// </summary>
            public const string OverwriteRoom = "OverwriteRoom";
            public const string OverwriteRoomConfirm = "OverwriteRoomConfirm";
            public const string PleaseEnterWorldName = "PleaseEnterWorldName";
            public const string RateUsMessage = "RateUsMessage";
            /// <summary>
            /// "ReadOnly" is a different key from MultiPlayerWnd.READONLY, whose value is
            /// "MultiPlayerWnd_READONLY".
            /// </summary>
            public const string ReadOnly = "ReadOnly";
            public const string SaveWorldProposal = "SaveWorldProposal";
            public const string SaveWorldTitle = "SaveWorldTitle";
            public const string SpecialCharacter = "SpecialCharacter";
            public const string UnauthorizedAccessError = "UnauthorizedAccessError";
            public const string UpdateAvailable = "UpdateAvailable";
            public const string Warning = "Warning";
            public const string WorldIsCorrupted = "WorldIsCorrupted";
            public const string YouCanOnlySleepAtNight = "YouCanOnlySleepAtNight";
            public const string YouCantSleepMonstersNearby = "YouCantSleepMonstersNearby";
        }

        /// <summary>
        /// The prefix copies the class name as written, with a capital P. That makes it
        /// "MultiPlayerWnd_", while the next class uses "MultiplayerGame_".
        /// </summary>
        public static class MultiPlayerWnd
        {
            public const string READONLY = "MultiPlayerWnd_READONLY";
        }

        public static class MultiplayerGame
        {
            /// <summary>
            /// ENTER_MESSAGE and YOUR_MESSAGE both carry the "MultiplayerGame_" prefix.
            /// </summary>
            public const string ENTER_MESSAGE = "MultiplayerGame_ENTER_MESSAGE";
            public const string YOUR_MESSAGE = "MultiplayerGame_YOUR_MESSAGE";
        }

        /// <summary>
        /// Unprefixed keys; most end in "Msg", but ParentalControl does not.
        /// </summary>
        public static class ParentalControlMessages
        {
            public const string ChangeEmailMsg = "ChangeEmailMsg";
            public const string ChangePasswordMsg = "ChangePasswordMsg";
            public const string ConfirmPasswordMsg = "ConfirmPasswordMsg";
            /// <summary>
            /// The value keeps the member's spelling, "EmptyEmailFiledMsg", so the text entry must
            /// use that exact string.
            /// </summary>
            public const string EmptyEmailFiledMsg = "EmptyEmailFiledMsg";
            public const string EnterConfirmCodeMsg = "EnterConfirmCodeMsg";
            public const string EnterNewEmailMsg = "EnterNewEmailMsg";
            public const string EnterNewPasswordMsg = "EnterNewPasswordMsg";
            public const string IncorrectEmailMsg = "IncorrectEmailMsg";
            public const string ParentalControl = "ParentalControl";
            public const string SendConfirmCodeMsg = "SendConfirmCodeMsg";
            public const string SetPasswordMsg = "SetPasswordMsg";
            public const string TooShortPasswordMsg = "TooShortPasswordMsg";
            public const string WrongConfirmCodeMsg = "WrongConfirmCodeMsg";
        }

        /// <summary>
        /// Unprefixed keys, each equal to its member name.
        /// </summary>
        public static class Store
        {
            public const string BuyMore = "BuyMore";
            public const string CheckTweetFailedMessage = "CheckTweetFailedMessage";
            public const string CheckTwitterFollowFailedMessage = "CheckTwitterFollowFailedMessage";
            public const string CheckTwitterMessage = "CheckTwitterMessage";
            public const string Free = "Free";
            public const string NeedXCoins = "NeedXCoins";
            public const string NotEnoughCoinsTitle = "NotEnoughCoinsTitle";
            public const string NotEnoughResourcesTitle = "NotEnoughResourcesTitle";
            public const string NotEnoughResurrectionsHint = "NotEnoughResurrectionsHint";
            public const string NotEnoughResurrectionsTitle = "NotEnoughResurrectionsTitle";
            /// <summary>
            /// The value keeps the spelling "RewardedVideoPorblemTitle", and the text entry must
            /// match it exactly.
            /// </summary>
            public const string RewardedVideoPorblemTitle = "RewardedVideoPorblemTitle";
            public const string TryAgainLater = "TryAgainLater";
        }

        /// <summary>
        /// Holds a single unprefixed key.
        /// </summary>
        public static class TexturePack
        {
            public const string CurrentTexturePack = "CurrentTexturePack";
        }

        /// <summary>
        /// Unprefixed. Cancel ("Cancel") is a different key from Common.CANCEL ("Common_CANCEL"),
        /// so the two are looked up separately.
        /// </summary>
        public static class Windows
        {
            public const string Cancel = "Cancel";
            public const string Information = "Information";
            public const string Ok = "Ok";
            /// <summary>
            /// RecordInProgress and StopRecord are separate keys, each equal to its member name.
            /// </summary>
            public const string RecordInProgress = "RecordInProgress";
            public const string Search = "Search";
            public const string StopRecord = "StopRecord";
        }
    }
}
