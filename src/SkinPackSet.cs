/// <summary>
/// Builds a fixed catalogue of eight skin packs, each tied to its own material from
/// PlayerMaterialsLibrary and holding numbered skins. The packs are exposed both as named static
/// fields and through the ordered SkinPacks array. All lookups go through that array, either by
/// string id or by reference to get a position. UpdateSkins walks every skin in every pack and
/// copies price and name from StoreManager, or marks a skin unavailable when the store has no entry
/// for it and it is not unlocked. All state is static and shared, and the static constructor fills
/// it before any member is used.
/// </summary>
public static class SkinPackSet
{
    /// <summary>
    /// These ids are passed to each SkinPack and compared by GetSkinPackById; DefaultSkinPackId is
    /// the only public one.
    /// </summary>
    private const string MarvelSkinPackId   = "marvel";
    private const string CartoonSkinPackId  = "cartoon";
    private const string FuturisticPackId   = "futuristic";
    private const string MedievalPackId     = "medieval";
    private const string MiscPackId         = "misc";
    private const string MonstersPackId     = "monsters";
    private const string SportPackId        = "sport";
    public const string DefaultSkinPackId  = "default";

    /// <summary>
    /// SkinPacks is built from these fields, so each field and its array slot hold the same
    /// reference, which GetSkinPackIndex relies on.
    /// </summary>
    public static SkinPack DefaulSkinPack;
    public static SkinPack CartoonSkinPack;
    public static SkinPack MarvelSkinPack;
    public static SkinPack FuturistickSkinPack;
    public static SkinPack MedievalSkinPack;
    public static SkinPack MiscSkinPack;
    public static SkinPack MonstersSkinPack;
    public static SkinPack SportSkinPack;

    /// <summary>
    /// Lookups and UpdateSkins iterate only this array, so a pack whose field is set but that is
    /// left out of the array is invisible to them.
    /// </summary>
    public static SkinPack[] SkinPacks;

    /// <summary>
    /// Runs once, on first use of SkinPackSet, so PlayerMaterialsLibrary.Instance must be usable by
    /// then; an exception thrown here leaves the whole type unusable for the rest of the run.
    /// </summary>
    static SkinPackSet()
    {
        // Skin numbers start at 0 and rise by one within each pack: the default pack has 32 skins,
        // numbered 0 to 31, and every other pack has 24, numbered 0 to 23.
        var defaSkinSkinPack = new SkinPack(DefaultSkinPackId, PlayerMaterialsLibrary.Instance.DefaultMaterial);
        DefaulSkinPack = defaSkinSkinPack.Init(new[]
        {
            new Skin(0,  "red"),
            new Skin(1,  "sensei"),
            new Skin(2,  "military"),
            new Skin(3,  "pirate"),
            new Skin(4,  "cop"),
            new Skin(5,  "eagleeye"),
            new Skin(6,  "Flash"),
            new Skin(7,  "fireman"),
            new Skin(8,  "robo"),
            new Skin(9,  "tux"),
            new Skin(10, "emily"),
            new Skin(11, "diana"),
            new Skin(12, "jessica"),
            new Skin(13, "victoria"),
            new Skin(14, "rachel"),
            new Skin(15, "jennifer"),
            new Skin(16, "lily"),
            new Skin(17, "mary"),
            new Skin(18, "caroline"),
            new Skin(19, "vanessa"),
            new Skin(20, "vampire"),
            new Skin(21, "zombie"),
            new Skin(22, "king"),
            new Skin(23, "queen"),
            new Skin(24, "Steelman"),
            new Skin(25, "Spiderboy"),
            new Skin(26, "Farmer"),
            new Skin(27, "Pumpkin"),
            new Skin(28, "Mila"),
            new Skin(29, "Ice Lady"),
            new Skin(30, "Mario Girl"),
            new Skin(31, "Peasant Girl")
        });

        var cartoonSkinPack = new SkinPack(CartoonSkinPackId, PlayerMaterialsLibrary.Instance.CartoonMaterial);
        CartoonSkinPack = cartoonSkinPack.Init(new[]
        {
			new Skin(0, "Adventurer"),
			new Skin(1, "Annet"),
			new Skin(2, "Whishmaster"),
			new Skin(3, "Ice Lady"),
			new Skin(4, "Jacob"),
			new Skin(5, "Gabriella"),
			new Skin(6, "Beast"),
			new Skin(7, "Mousy"),
			new Skin(8, "George"),
			new Skin(9, "Bee"),
			new Skin(10, "Tortoise"),
			new Skin(11, "Savannah"),
			new Skin(12, "Jack"),
			new Skin(13, "Mia"),
			new Skin(14, "Rikato"),
			new Skin(15, "Mila"),
			new Skin(16, "Snook"),
			new Skin(17, "Elizabeth"),
			new Skin(18, "Bruin"),
			new Skin(19, "Katherine"),
			new Skin(20, "Super Hedgehog"),
			new Skin(21, "Mr Cat"),
			new Skin(22, "Green Man"),
			new Skin(23, "Alyssa"),
        });

		var marvelSkinPack = new SkinPack(MarvelSkinPackId, PlayerMaterialsLibrary.Instance.MarvelMaterial);
        MarvelSkinPack = marvelSkinPack.Init(new[]
        {
			new Skin(0, "Captain"),
			new Skin(1, "Cat"),
			new Skin(2, "Sharp Blade"),
			new Skin(3, "Villainess"),
			new Skin(4, "Stereo"),
			new Skin(5, "Emma"),
			new Skin(6, "Mutant"),
			new Skin(7, "Gwen"),
			new Skin(8, "Ice Cube"),
			new Skin(9, "Susan"),
			new Skin(10, "Sledgehammer"),
			new Skin(11, "Magnetic"),
			new Skin(12, "Lora"),
			new Skin(13, "Spiderboy"),
			new Skin(14, "Jane"),
			new Skin(15, "Rock"),
			new Skin(16, "Jean"),
			new Skin(17, "Hammer"),
			new Skin(18, "Carol"),
			new Skin(19, "Toxin"),
			new Skin(20, "MJ"),
			new Skin(21, "Spike"),
			new Skin(22, "Steelman"),
			new Skin(23, "Bat"),
        });

		var futuristicSkinPack = new SkinPack(FuturisticPackId, PlayerMaterialsLibrary.Instance.FuturisticMaterial);
        FuturistickSkinPack = futuristicSkinPack.Init(new[]
        {
			new Skin(0, "Engineer"),
			new Skin(1, "Blaire"),
			new Skin(2, "Astronaut"),
			new Skin(3, "Cyber Girl"),
			new Skin(4, "Reptilians"),
			new Skin(5, "Cat Girl"),
			new Skin(6, "Skin Diver"),
			new Skin(7, "Elis"),
			new Skin(8, "Ecologist"),
			new Skin(9, "Electric Girl"),
			new Skin(10, "Slayer"),
			new Skin(11, "Fatal Girl"),
			new Skin(12, "Teenager"),
			new Skin(13, "Jess"),
			new Skin(14, "Dj"),
			new Skin(15, "Sara"),
			new Skin(16, "Sorcerer"),
			new Skin(17, "Melisa"),
			new Skin(18, "Soldier"),
			new Skin(19, "Stewardess"),
			new Skin(20, "Warlord"),
			new Skin(21, "Tron Girl"),
			new Skin(22, "Warrior"),
			new Skin(23, "Lisa"),
        });

		var medievalSkinPack = new SkinPack(MedievalPackId, PlayerMaterialsLibrary.Instance.MedievalMaterial);
        MedievalSkinPack = medievalSkinPack.Init(new[]
        {
			new Skin(0, "Archer"),
			new Skin(1, "Girl Knight"),
			new Skin(2, "Crusader"),
			new Skin(3, "Hunter Girl"),
			new Skin(4, "Farmer"),
			new Skin(5, "Huntress"),
			new Skin(6, "Guard"),
			new Skin(7, "Medieval Girl"),
			new Skin(8, "Hunter"),
			new Skin(9, "Paladin Girl"),
			new Skin(10, "King"),
			new Skin(11, "Peasant Girl"),
			new Skin(12, "Knight"),
			new Skin(13, "Princess"),
			new Skin(14, "Mage"),
			new Skin(15, "Queen"),
			new Skin(16, "Ranger"),
			new Skin(17, "Ranger Girl"),
			new Skin(18, "Swordsman"),
			new Skin(19, "Robber Girl"),
			new Skin(20, "Templar"),
			new Skin(21, "Sorceress"),
			new Skin(22, "Thief"),
			new Skin(23, "Witch"),
        });

		var miscSkinPack = new SkinPack(MiscPackId, PlayerMaterialsLibrary.Instance.MiscMaterial);
        MiscSkinPack = miscSkinPack.Init(new[]
        {
			new Skin(0, "Tina"),
			new Skin(1, "Assassin"),
			new Skin(2, "Wookie mechanic"),
			new Skin(3, "Dark Lord"),
			new Skin(4, "Athena"),
			new Skin(5, "Gangster"),
			new Skin(6, "Jones"),
			new Skin(7, "Bob"),
			new Skin(8, "Angel"),
			new Skin(9, "Elf"),
			new Skin(10, "Jesus"),
			new Skin(11, "Kenny"),
			new Skin(12, "Lara"),
			new Skin(13, "Mario Girl"),
			new Skin(14, "Ben"),
			new Skin(15, "Penguin Girl"),
			new Skin(16, "Phoenix Girl"),
			new Skin(17, "PSY"),
			new Skin(18, "Pumpkin"),
			new Skin(19, "Rainbow Girl"),
			new Skin(20, "Rapper"),
			new Skin(21, "Scorpion"),
			new Skin(22, "Spartan"),
			new Skin(23, "Zues"),
        });

		var monsterSkinPack = new SkinPack(MonstersPackId, PlayerMaterialsLibrary.Instance.MonsterMaterial);
        MonstersSkinPack = monsterSkinPack.Init(new[]
        {
			new Skin(0, "Yeti"),
			new Skin(1, "Werewolf"),
			new Skin(2, "Red Dragon"),
			new Skin(3, "Naga"),
			new Skin(4, "Mummy"),
			new Skin(5, "Minotaur"),
			new Skin(6, "Magma Golem"),
			new Skin(7, "Loch Ness Monster"),
			new Skin(8, "Kraken"),
			new Skin(9, "King Kong"),
			new Skin(10, "Hydra"),
			new Skin(11, "Gremlin"),
			new Skin(12, "Gorgon"),
			new Skin(13, "Gnoll"),
			new Skin(14, "Gargoyle"),
			new Skin(15, "Frankenstein"),
			new Skin(16, "Echidna"),
			new Skin(17, "Cyclops"),
			new Skin(18, "Cthulhu"),
			new Skin(19, "Chupacabra"),
			new Skin(20, "Chimera"),
			new Skin(21, "Cerberus"),
			new Skin(22, "Basilisk"),
			new Skin(23, "Alien"),
        });

		var sportSkinPack = new SkinPack(SportPackId, PlayerMaterialsLibrary.Instance.SportMaterial);
        SportSkinPack = sportSkinPack.Init(new[]
        {
			new Skin(0, "Ballplayer"),
			new Skin(1, "Athletic Artist"),
			new Skin(2, "Boxer"),
			new Skin(3, "Baseball Player Girl"),
			new Skin(4, "Fighter"),
			new Skin(5, "Boxer Girl"),
			new Skin(6, "Footballer"),
			new Skin(7, "Cheerleader"),
			new Skin(8, "Golfer"),
			new Skin(9, "Girl Football Player"),
			new Skin(10, "Hockey Player"),
			new Skin(11, "Karate Girl"),
			new Skin(12, "Karate Guy"),
			new Skin(13, "Martial Artist"),
			new Skin(14, "NFL Player"),
			new Skin(15, "Racer Girl"),
			new Skin(16, "Parkour Guy"),
			new Skin(17, "Skater Girl"),
			new Skin(18, "Skateboarder"),
			new Skin(19, "Snowboard Girl"),
			new Skin(20, "Snowboarder"),
			new Skin(21, "Soccer Girl Player"),
			new Skin(22, "Speed Racer"),
			new Skin(23, "Volleyball Player"),
        });

        // This order, not the order of construction above, sets each pack's index: the default
        // pack is 0, and the cartoon pack is 3 even though it is built second.
        SkinPacks = new[]
        {
            DefaulSkinPack,
            MarvelSkinPack,
            FuturistickSkinPack,
            CartoonSkinPack,
            MedievalSkinPack,
            MiscSkinPack,
            MonstersSkinPack,
            SportSkinPack
        };
    }

    /// <summary>
    /// Linear search using string ==, which is ordinal and case-sensitive; an id that matches no
    /// pack returns null, and when ids are duplicated the first pack in array order wins.
    /// </summary>
    public static SkinPack GetSkinPackById(string id)
    {
        foreach (var skinPack in SkinPacks)
        {
            if (skinPack.Id == id)
                return skinPack;
        }
        return null;
    }

    /// <summary>
    /// Compares references, not ids, and keeps the last matching position. A pack that is not in
    /// SkinPacks yields 0, the same index as the default pack. For example, passing CartoonSkinPack
    /// gives 3.
    /// </summary>
    public static int GetSkinPackIndex(SkinPack skinPack)
    {
        var index = 0;
        
        for (var i = 0; i < SkinPacks.Length; i++)
        {
            if (ReferenceEquals(SkinPacks[i], skinPack))
                index = i;
        }
        
        return index;
    }

    /// <summary>
    /// The result depends on what StoreManager.Instance holds at the moment of the call; calling it
    /// again overwrites price and name for every skin the store knows.
    /// </summary>
    public static void UpdateSkins()
    {
        foreach (var skinPack in SkinPacks)
        {
            foreach (var skin in skinPack.Skins)
            {
                // Each skin is looked up by its Id, and a store item found for it overrides the
                // name given in the static constructor.
                var item = StoreManager.Instance.GetItem(skin.Id);

                if (!ReferenceEquals(item, null))
                {
                    // The store price is cast to int, so any fractional part is dropped; for
                    // example, 4.99 becomes 4.
                    skin.Price = (int) item.Price;
                    skin.Name  = item.Name;
                }
                else if (!skin.IsUnlocked)
                {
                    // Only skins that have no store item and are not unlocked become unavailable;
                    // unlocked skins keep their state, and nothing here sets IsAvailable back to
                    // true.
                    skin.IsAvailable = false;
                }
            }
        }
    }
}
