using System.ComponentModel;
using System.Runtime.CompilerServices;
using LoneWolf.Droid.DAL;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace LoneWolf.Droid.BL
{
    /// <summary>
    /// One piece of equipment. The storage type picks the list it lands in (Weapons, Backpack or
    /// Special Items) and Size is what it takes of that list's room. ChangeCS is a COMBAT SKILL
    /// bonus: for a weapon while it is wielded, for a Special Item while it is carried, and for a
    /// Backpack Item without a status for one combat when used before it (FightPage). ChangeEND is
    /// the ENDURANCE a Use item restores.
    /// </summary>
    public class Item : INotifyPropertyChanged
    {
        private string _name;
        private ItemStatus? _itemStatus;
        private int _changeCS;
        private bool _isConfiscated;
        private bool _isEquipped;
        private int _position;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Id is left out of JSON, so a deserialized item gets a new key when inserted.
        /// </summary>
        [PrimaryKey, AutoIncrement, JsonIgnore]
        public int Id { get; set; }

        [ForeignKey(typeof(Character))]
        public int CharId { get; set; }

        public string Name
        {
            get => _name;
            set { _name = value; OnPropertyChanged(); OnPropertyChanged(nameof(NameWithStatus)); }
        }

        public StorageType StorageType { get; set; }

        /// <summary>
        /// Use or Equip shows the item's action button (its text is bound to this value); null
        /// means the item has no action of its own.
        /// </summary>
        public ItemStatus? ItemStatus
        {
            get => _itemStatus;
            set { _itemStatus = value; OnPropertyChanged(); }
        }

        public int ChangeCS
        {
            get => _changeCS;
            set { _changeCS = value; OnPropertyChanged(); OnPropertyChanged(nameof(NameWithStatus)); }
        }

        public int ChangeEND { get; set; }

        /// <summary>
        /// Set on anything that can be wielded; the mastered weapons and Grand Weaponmastery are
        /// matched against it.
        /// </summary>
        public WeaponType? WeaponType { get; set; }

        /// <summary>
        /// Set only on Kai Weapons: the kind of foe or place where the weapon gives its higher
        /// bonus.
        /// </summary>
        public FightType? KaiWeaponType { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Price in Gold Crowns (the bank currency); zero means the item is free to take.
        /// </summary>
        public int Price { get; set; }

        /// <summary>
        /// Room the item takes in its list: most take 1, bulky ones 2 and small trinkets 0.
        /// </summary>
        public int Size { get; set; } = 1;

        /// <summary>
        /// A confiscated item stays in Character.Items until it is given back, but it is out of
        /// the hero's lists and gives no bonus.
        /// </summary>
        public bool IsConfiscated
        {
            get => _isConfiscated;
            set { _isConfiscated = value; OnPropertyChanged(); OnPropertyChanged(nameof(NameWithStatus)); }
        }

        /// <summary>
        /// Quest items are created with false, so the Drop button refuses them.
        /// </summary>
        public bool CanBeDropped { get; set; } = true;

        public bool IsUpgraded { get; set; }

        /// <summary>
        /// True for the weapon in hand; see Character.EquippedWeapon.
        /// </summary>
        public bool IsEquipped
        {
            get => _isEquipped;
            set { _isEquipped = value; OnPropertyChanged(); OnPropertyChanged(nameof(NameWithStatus)); }
        }

        /// <summary>
        /// Eaten together with a Meal: offered at meal times only while a Meal is carried.
        /// </summary>
        public bool UsableWithMeal { get; set; }

        /// <summary>
        /// 1-based place in its list, stored so the order the reader dragged survives a reload.
        /// </summary>
        public int Position
        {
            get => _position;
            set
            {
                if (_position != value)
                {
                    _position = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The name with what the item does in combat and its state, e.g. "Potion of Alether +2 CS"
        /// (FightPage strips " +2 CS" to get the name back) or "Sword (equipped)".
        /// </summary>
        [Ignore, JsonIgnore]
        public string NameWithStatus
        {
            get
            {
                var text = Name;
                if (ChangeCS != 0)
                {
                    text += $" {(ChangeCS > 0 ? "+" : "")}{ChangeCS} CS";
                }
                if (Name != null && Name.Contains("Malavan"))
                {
                    text += " +2 CS Psychic";
                }
                if (IsConfiscated)
                {
                    text += " (confiscated)";
                }
                else if (IsEquipped)
                {
                    text += " (equipped)";
                }
                return text;
            }
        }

        /// <summary>
        /// Anything eaten as a Meal: the plain Meal and the named meals.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool IsMeal => StorageType == StorageType.Backpack && Name != null && (Name == "Meal" || Name.StartsWith("Meal of"));

        /// <summary>
        /// Ordinary bladed weapons (not Kai Weapons or other Special Items), which Ignite works
        /// with.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool IsEdgedNonMagicalWeapon => StorageType == StorageType.Weapon && KaiWeaponType == null &&
            (WeaponType == BL.WeaponType.Dagger || WeaponType == BL.WeaponType.ShortSword || WeaponType == BL.WeaponType.Sword ||
             WeaponType == BL.WeaponType.Broadsword || WeaponType == BL.WeaponType.Axe);

        /// <summary>
        /// sqlite-net and JSON need a parameterless constructor.
        /// </summary>
        public Item()
        {
        }

        public Item(string name, StorageType storageType, ItemStatus? itemStatus = null, int combatSkillBoost = 0, int enduranceBoost = 0)
        {
            Name = name;
            StorageType = storageType;
            ItemStatus = itemStatus;
            ChangeCS = combatSkillBoost;
            ChangeEND = enduranceBoost;
        }

        public bool IsBow()
        {
            return WeaponType == BL.WeaponType.Bow;
        }

        /// <summary>
        /// Writes this item's row at once, e.g. after a permanent change to it.
        /// </summary>
        public void UpdateInDatabase()
        {
            DataManager.UpdateItem(this);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return string.Format("Id: {0}, CharId: {1}, Name: {2}, StorageType: {3}, ItemStatus: {4}, Position: {5}", Id, CharId, Name, StorageType, ItemStatus, Position);
        }

        #region Factories
        /// <summary>
        /// A potion drunk after combat that restores ENDURANCE (Laumspur, Klorva, Cowana, ...).
        /// </summary>
        public static Item CreateHealingPotion(int price = 0, string name = "Healing Potion", int enduranceRestored = 4)
        {
            return new Item(name, StorageType.Backpack, BL.ItemStatus.Use, 0, enduranceRestored)
            {
                Price = price,
                Description = $"Restores {enduranceRestored} ENDURANCE points when swallowed after combat."
            };
        }

        /// <summary>
        /// Drunk before combat for +2 COMBAT SKILL in that combat (offered by FightPage).
        /// </summary>
        public static Item CreateCombatSkillPotion(int price = 0, string name = "Potion of Alether")
        {
            return new Item(name, StorageType.Backpack, null, 2)
            {
                Price = price,
                Description = "When swallowed before combat, it increases your COMBAT SKILL by 2 for the duration of the combat."
            };
        }

        /// <summary>
        /// Doubles the ENDURANCE of the one who drinks it for one combat (FightPage, then
        /// Character.RemoveKarmoEffect).
        /// </summary>
        public static Item CreatePotionOfKarmo(int price = 0)
        {
            return new Item("Potion of Karmo", StorageType.Backpack)
            {
                Price = price,
                Description = "When swallowed before combat, it doubles your current ENDURANCE points for the duration of the combat. Afterwards your ENDURANCE is halved."
            };
        }

        /// <summary>
        /// +2 to the COMBAT SKILL bonus of Mindblast and Kai-surge for one combat (FightPage).
        /// </summary>
        public static Item CreatePotionOfMalavan(int price = 0)
        {
            return new Item("Potion of Malavan", StorageType.Backpack)
            {
                Price = price,
                Description = "When swallowed before combat, it adds 2 points to the COMBAT SKILL bonus of your psychic attacks (Mindblast or Kai-surge) for the duration of the combat."
            };
        }

        public static Item CreatePotionOfGallowbrush(int price = 0)
        {
            return new Item("Potion of Gallowbrush", StorageType.Backpack)
            {
                Price = price,
                Description = "A potent sleeping draught. A few drops will send a grown man into a deep sleep."
            };
        }

        public static Item CreatePotionOfLaumwort(int price = 0)
        {
            return new Item("Potion of Laumwort", StorageType.Backpack, BL.ItemStatus.Use, 0, 3)
            {
                Price = price,
                Description = "A weaker cousin of Laumspur. Restores 3 ENDURANCE points when swallowed after combat."
            };
        }

        public static Item CreatePotionOfOxydine(int price = 0)
        {
            return new Item("Potion of Oxydine", StorageType.Backpack)
            {
                Price = price,
                Description = "A pungent Chai remedy that clears the lungs and the head."
            };
        }

        public static Item CreatePotionTazheng(int price = 0)
        {
            return new Item("Potion of Tazheng", StorageType.Backpack)
            {
                Price = price,
                Description = "A Chai antidote brewed from the Tazheng flower."
            };
        }

        public static Item CreateSabitoRoot(int price = 0)
        {
            return new Item("Sabito Root", StorageType.Backpack)
            {
                Price = price,
                Description = "A rare root prized by Chai herbalists for its power against fever and poison."
            };
        }

        public static Item CreatePotionOfFinglas()
        {
            return new Item("Potion of Finglas", StorageType.Backpack, BL.ItemStatus.Use, 0, 5)
            {
                Description = "A restorative tonic. Restores 5 ENDURANCE points when swallowed after combat."
            };
        }

        /// <summary>
        /// Its name contains "Laumspur", so the sections that ask for Laumspur accept it.
        /// </summary>
        public static Item CreateLaumspurDecanter()
        {
            return new Item("Laumspur Decanter", StorageType.Backpack, BL.ItemStatus.Use, 0, 6)
            {
                Description = "A decanter of concentrated Laumspur. Restores 6 ENDURANCE points when swallowed after combat."
            };
        }

        /// <summary>
        /// The herb Ashexa; brewed by a hero skilled in Herbmastery it heals twice as much.
        /// </summary>
        public static Item CreateAshexaPotion(bool herbMastery)
        {
            var endurance = herbMastery ? 6 : 3;
            return new Item("Ashexa", StorageType.Backpack, BL.ItemStatus.Use, 0, endurance)
            {
                Description = $"A healing herb. Restores {endurance} ENDURANCE points when eaten after combat."
            };
        }

        /// <summary>
        /// A meal, eaten when the text says so.
        /// </summary>
        public static Item CreateMealOfGnalia()
        {
            return new Item("Meal of Gnalia", StorageType.Backpack)
            {
                Description = "Dried Gnalia, a nourishing travel food. Counts as one Meal."
            };
        }

        /// <summary>
        /// Drunk with a Meal; it restores ENDURANCE besides.
        /// </summary>
        public static Item CreateObhantor()
        {
            return new Item("Obhantor", StorageType.Backpack, null, 0, 2)
            {
                UsableWithMeal = true,
                Description = "A flask of strong Obhantor cordial. Drunk with a Meal, it restores 2 ENDURANCE points."
            };
        }

        /// <summary>
        /// Eaten with a Meal; it restores ENDURANCE besides.
        /// </summary>
        public static Item CreateSatchwort()
        {
            return new Item("Satchwort", StorageType.Backpack, null, 0, 2)
            {
                UsableWithMeal = true,
                Description = "A pungent herb. Eaten with a Meal, it restores 2 ENDURANCE points."
            };
        }

        /// <summary>
        /// Eaten with a Meal; it restores ENDURANCE besides.
        /// </summary>
        public static Item CreateTortwich()
        {
            return new Item("Tortwich", StorageType.Backpack, null, 0, 3)
            {
                UsableWithMeal = true,
                Description = "A spiced flatbread. Eaten with a Meal, it restores 3 ENDURANCE points."
            };
        }

        /// <summary>
        /// Drunk with a Meal; it restores ENDURANCE besides.
        /// </summary>
        public static Item CreateVenell()
        {
            return new Item("Venell", StorageType.Backpack, null, 0, 2)
            {
                UsableWithMeal = true,
                Description = "A bottle of sweet Venell wine. Drunk with a Meal, it restores 2 ENDURANCE points."
            };
        }

        /// <summary>
        /// An empty quiver; it holds up to 6 arrows (Character.MaxArrowCapacity).
        /// </summary>
        public static Item CreateQuiver(int price = 0)
        {
            return new Item("Quiver", StorageType.Special)
            {
                Price = price,
                Description = "Holds up to 6 arrows."
            };
        }

        /// <summary>
        /// Lowers the enemy's COMBAT SKILL by 2 in every combat (FightPage).
        /// </summary>
        public static Item CreateArmourOfLife()
        {
            return new Item("Ang'sei (Armour of Life)", StorageType.Special)
            {
                Description = "Ang'sei, the Armour of Life. Your enemies lose 2 points of COMBAT SKILL when they fight you."
            };
        }

        /// <summary>
        /// Lowers the COMBAT SKILL of undead foes by 3 (FightPage).
        /// </summary>
        public static Item CreateWardstone()
        {
            return new Item("Wardstone", StorageType.Special)
            {
                Size = 0,
                Description = "A stone charged with protective power. Undead enemies lose 3 points of COMBAT SKILL when they fight you."
            };
        }

        /// <summary>
        /// Softens the Eye of Agarash's drain on a good roll (SectionPage).
        /// </summary>
        public static Item CreateKengasRing()
        {
            return new Item("Kenga's Ring", StorageType.Special)
            {
                Size = 0,
                Description = "A ring that shields its wearer from draining magic. When the Eye of Agarash drains you, pick a number: on 6 or more you lose 1 ENDURANCE point less."
            };
        }

        /// <summary>
        /// A Chai sword: +1 CS, double damage (triple once upgraded) to undead, but it costs
        /// ENDURANCE in the first round it is used (FightPage).
        /// </summary>
        public static Item CreateAnsengsKirusami()
        {
            return new Item("Anseng's Kirusami", StorageType.Special, BL.ItemStatus.Equip, 1)
            {
                WeaponType = BL.WeaponType.Sword,
                Description = "In combat, the superior craftsmanship and balance of this Chai weapon will add 1 to your COMBAT SKILL. Moreover, the lingering power that remains in the blade of this weapon will double all ENDURANCE point damage you inflict upon undead enemies in combat. However, this power comes at a price. In the first round of combat in which you use this weapon, you will suffer an automatic loss of 3 ENDURANCE points."
            };
        }

        public static Item CreateBlackAmulet()
        {
            return new Item("Black Amulet", StorageType.Special)
            {
                Size = 0,
                Description = "An amulet of black stone on a silver chain. It feels cold to the touch."
            };
        }

        /// <summary>
        /// The Claw wears away the Kai Weapon's bonus (SpecialSectionsBook7) and cannot be dropped.
        /// </summary>
        public static Item CreateClawOfNaar()
        {
            return new Item("Claw of Naar", StorageType.Special)
            {
                CanBeDropped = false,
                Description = "An evil artefact of the Dark God Naar. Its malevolent power damages your Kai Weapon while you carry it."
            };
        }

        public static Item CreateChaiSpear()
        {
            return new Item("Chai Spear", StorageType.Weapon, BL.ItemStatus.Equip, 1)
            {
                WeaponType = BL.WeaponType.Spear,
                Description = "A finely balanced spear of the Chai Imperial Guard. Adds 1 to your COMBAT SKILL."
            };
        }

        public static Item CreateAndarinWarhammer()
        {
            return new Item("Andarin Warhammer", StorageType.Special, BL.ItemStatus.Equip, 2)
            {
                WeaponType = BL.WeaponType.Warhammer,
                Description = "The warhammer of the Drodarin hero Andarin. Adds 2 to your COMBAT SKILL when used in combat."
            };
        }

        public static Item CreateSunderer()
        {
            return new Item("Sunderer", StorageType.Special, BL.ItemStatus.Equip, 2)
            {
                WeaponType = BL.WeaponType.Axe,
                Description = "A Drodarin war-axe forged from korlinium. Adds 2 to your COMBAT SKILL when used in combat."
            };
        }

        /// <summary>
        /// Armour: +4 to the ENDURANCE maximum while carried.
        /// </summary>
        public static Item CreateKorliniumChainmailVest()
        {
            return new Item("Korlinium Chainmail Vest", StorageType.Special, null, 0, 4)
            {
                Description = "A light vest of Drodarin korlinium mail. While you wear it, add 4 to your ENDURANCE."
            };
        }

        /// <summary>
        /// Makes room for 4 more Backpack Items while carried (Character.BackpackCapacity).
        /// </summary>
        public static Item CreateDrodarinBagOfHolding()
        {
            return new Item("Drodarin Bag of Holding", StorageType.Special)
            {
                Description = "A Drodarin bag that holds far more than its size. While you carry it, you may carry 4 more Backpack Items."
            };
        }
        #endregion
    }
}
