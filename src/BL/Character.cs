using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using LoneWolf.Droid.DAL;
using LoneWolf.Droid.Helpers;
using LoneWolf.Helpers.Alerts;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace LoneWolf.Droid.BL
{
    /// <summary>
    /// The hero of a profile: stats, disciplines, equipment, coins and progress through the books.
    /// Stored in the Character table; items, stats modifiers and fights are its child rows and the
    /// list-valued state is kept as JSON text (SQLiteNetExtensions). After a character is read
    /// from the database or from JSON, LoadCharacter rebuilds the item lists the pages show.
    /// </summary>
    public class Character : INotifyPropertyChanged
    {
        /// <summary>
        /// Room in the Weapons list.
        /// </summary>
        public const int WeaponsCapacity = 2;
        /// <summary>
        /// Room in the Special Items list.
        /// </summary>
        public const int SpecialItemsCapacity = 12;
        /// <summary>
        /// Room in the Backpack without a Bag of Holding.
        /// </summary>
        public const int BaseBackpackCapacity = 8;
        /// <summary>
        /// The belt pouch holds coins worth 50 Gold Crowns at most.
        /// </summary>
        public const int BeltPouchCapacity = 50;
        /// <summary>
        /// Arrows each quiver holds.
        /// </summary>
        public const int ArrowsPerQuiver = 6;
        /// <summary>
        /// Grand Weaponmastery bonus with a mastered weapon in hand.
        /// </summary>
        public const int WeaponmasteryBonus = 5;
        /// <summary>
        /// Curing restores at most this many ENDURANCE points per adventure.
        /// </summary>
        public const int MaxCuredPoints = 10;

        private const string KarmoModifierName = "Karmo 2x EP";

        private int _arrows;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Row keys are left out of JSON: a character loaded from a checkpoint keeps its own Id.
        /// </summary>
        [PrimaryKey, AutoIncrement, JsonIgnore]
        public int Id { get; set; }

        public string Name { get; set; }

        #region Stats
        public int CombatSkillBase { get; set; }

        public int EnduranceBase { get; set; }

        /// <summary>
        /// May rise above EnduranceBaseCurrent only while a Potion of Karmo works.
        /// </summary>
        public int EnduranceCurrent { get; set; }

        /// <summary>
        /// ENDURANCE restored by Curing in this adventure.
        /// </summary>
        public int CuredPoints { get; set; }

        /// <summary>
        /// Deliverance's emergency healing can be used once per adventure.
        /// </summary>
        public bool DeliveranceUsed { get; set; }

        [TextBlob(nameof(DisciplinesBlobbed))]
        public List<Disciplines> Disciplines { get; set; }

        [JsonIgnore]
        public string DisciplinesBlobbed { get; set; }

        /// <summary>
        /// A forfeited discipline stays in Disciplines (it still counts for the rank) but is not
        /// active.
        /// </summary>
        public Disciplines? LostDiscipline { get; set; }

        [TextBlob(nameof(MasteredWeaponsBlobbed))]
        public List<WeaponType> MasteredWeapons { get; set; }

        [JsonIgnore]
        public string MasteredWeaponsBlobbed { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<StatsModifier> StatsModifiers { get; set; }

        /// <summary>
        /// A hero starts as Kai Grand Master Senior with five disciplines and rises one rank for
        /// each further discipline (one per finished book).
        /// </summary>
        [Ignore, JsonIgnore]
        public KaiMasteryLevels KaiMasteryLevel
        {
            get
            {
                var maxLevel = Enum.GetValues(typeof(KaiMasteryLevels)).Cast<int>().Max();
                var level = (Disciplines?.Count ?? 0) - 5;
                return (KaiMasteryLevels)Math.Max(0, Math.Min(maxLevel, level));
            }
        }

        /// <summary>
        /// Base COMBAT SKILL with the rank bonus (+1 a rank), the weapon in hand (its own bonus and
        /// Grand Weaponmastery), the Special Items carried and the stats modifiers.
        /// </summary>
        [Ignore, JsonIgnore]
        public int CombatSkillCurrent => CombatSkillBase + GetModifiers("CS").Sum(m => m.ModifierValue);

        /// <summary>
        /// Base ENDURANCE with the rank bonus (+2 a rank), the Special Items carried and the stats
        /// modifiers: the most ENDURANCE the hero can have.
        /// </summary>
        [Ignore, JsonIgnore]
        public int EnduranceBaseCurrent => EnduranceBase + GetModifiers("EP").Sum(m => m.ModifierValue);
        #endregion

        #region Items
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Item> Items { get; set; }

        /// <summary>
        /// Weapons in hand (confiscated ones are left out), in the order the reader set.
        /// </summary>
        [Ignore, JsonIgnore]
        public ObservableCollection<Item> WeaponsObs { get; } = new ObservableCollection<Item>();

        [Ignore, JsonIgnore]
        public ObservableCollection<Item> BackpackObs { get; } = new ObservableCollection<Item>();

        [Ignore, JsonIgnore]
        public ObservableCollection<Item> SpecialItemsObs { get; } = new ObservableCollection<Item>();

        /// <summary>
        /// Set once the sizes of the profile's items have been brought up to date.
        /// </summary>
        public bool ItemsSizeCheckDone { get; set; }

        /// <summary>
        /// Null until book 1 section 82 decides whether the bow was taken.
        /// </summary>
        public bool? IsBowConfiscated { get; set; }

        [Ignore, JsonIgnore]
        public Item EquippedWeapon => Items?.FirstOrDefault(it => it.IsEquipped && !it.IsConfiscated);

        [Ignore, JsonIgnore]
        public Item KaiWeapon => Items?.FirstOrDefault(it => it.KaiWeaponType != null && !it.IsConfiscated);

        /// <summary>
        /// Room in the Backpack: 8, or 12 with a Drodarin Bag of Holding.
        /// </summary>
        [Ignore, JsonIgnore]
        public int BackpackCapacity => BaseBackpackCapacity + (HasItem("Drodarin Bag of Holding") ? 4 : 0);
        #endregion

        #region Coins and arrows
        public int GoldCrowns { get; set; }

        public int Nobles { get; set; }

        public int Lunes { get; set; }

        public int Rens { get; set; }

        public int Ains { get; set; }

        public int Torqs { get; set; }

        public int GoldCrownsWagered { get; set; }

        public int Arrows
        {
            get => _arrows;
            set
            {
                _arrows = Math.Max(0, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Free room in the belt pouch in Gold Crowns' worth: each coin takes its exchange rate, so
        /// ten Rens take as much room as one Gold Crown.
        /// </summary>
        [Ignore, JsonIgnore]
        public double BeltPouchSpaceRemaining => (double)(BeltPouchCapacity - UsedPouchSpace());

        /// <summary>
        /// Six arrows for every quiver carried.
        /// </summary>
        [Ignore, JsonIgnore]
        public int MaxArrowCapacity => ArrowsPerQuiver * (Items?.Count(it => !it.IsConfiscated && it.Name != null && it.Name.Contains("Quiver")) ?? 0);
        #endregion

        #region Progress
        public int CurrentBook { get; set; }

        public int CurrentSection { get; set; }

        /// <summary>
        /// "book-section" of the saved game, empty when there is none.
        /// </summary>
        public string SavedGameBookSection { get; set; }

        /// <summary>
        /// Sections passed through, as "book-section".
        /// </summary>
        [TextBlob(nameof(SectionHistoryBlobbed))]
        public List<string> SectionHistory { get; set; }

        [JsonIgnore]
        public string SectionHistoryBlobbed { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Fight> Fights { get; set; }

        /// <summary>
        /// Books whose last section (350, or 300 in book 8) is in the history, in order.
        /// </summary>
        [Ignore, JsonIgnore]
        public List<int> CompletedBooksList
        {
            get
            {
                var books = new List<int>();
                foreach (var entry in SectionHistory ?? new List<string>())
                {
                    var parts = entry.Split('-');
                    if (parts.Length == 2 && int.TryParse(parts[0], out int book) && int.TryParse(parts[1], out int section) &&
                        (section == 350 || (book == 8 && section == 300)) && !books.Contains(book))
                    {
                        books.Add(book);
                    }
                }
                books.Sort();
                return books;
            }
        }

        [Ignore, JsonIgnore]
        public int CompletedBooksCount => CompletedBooksList.Count;
        #endregion

        /// <summary>
        /// sqlite-net and JSON need a parameterless constructor.
        /// </summary>
        public Character()
        {
            Disciplines = new List<Disciplines>();
            MasteredWeapons = new List<WeaponType>();
            StatsModifiers = new List<StatsModifier>();
            Items = new List<Item>();
            SectionHistory = new List<string>();
            Fights = new List<Fight>();
            SavedGameBookSection = string.Empty;
        }

        public Character(string name) : this()
        {
            Name = name;
        }

        /// <summary>
        /// Makes a character read from the database or JSON whole again: lists that were never
        /// stored become empty and the item lists the pages show are rebuilt from Items, in the
        /// stored order.
        /// </summary>
        public void LoadCharacter()
        {
            Disciplines = Disciplines ?? new List<Disciplines>();
            MasteredWeapons = MasteredWeapons ?? new List<WeaponType>();
            StatsModifiers = StatsModifiers ?? new List<StatsModifier>();
            Items = Items ?? new List<Item>();
            SectionHistory = SectionHistory ?? new List<string>();
            Fights = Fights ?? new List<Fight>();
            SavedGameBookSection = SavedGameBookSection ?? string.Empty;

            foreach (var storageType in new[] { StorageType.Weapon, StorageType.Backpack, StorageType.Special })
            {
                var list = GetList(storageType);
                list.Clear();
                foreach (var item in Items.Where(it => it.StorageType == storageType && !it.IsConfiscated)
                    .OrderBy(it => it.Position == 0 ? int.MaxValue : it.Position).ToList())
                {
                    list.Add(item);
                }
                SetItemsPositions(list);
            }
            OnPropertyChanged(nameof(Arrows));
        }

        #region Disciplines
        public bool HasActiveDiscipline(Disciplines discipline)
        {
            return Disciplines.Contains(discipline) && LostDiscipline != discipline;
        }

        /// <summary>
        /// Forfeits a discipline for the rest of the adventure.
        /// </summary>
        public void DeactivateDiscipline(Disciplines discipline)
        {
            LostDiscipline = discipline;
        }
        #endregion

        #region Stats modifiers
        /// <summary>
        /// Adds the modifier unless one with the same name and stat is already held. When saveNow
        /// is true and the hero is stored, the modifier is written at once; otherwise (fight-only
        /// modifiers) it reaches the database only with the next save of the hero.
        /// </summary>
        public bool TryAddStatsModifier(StatsModifier modifier, bool saveNow)
        {
            if (StatsModifiers.Any(m => m.Name == modifier.Name && m.StatsType == modifier.StatsType))
            {
                return false;
            }
            modifier.CharId = Id;
            StatsModifiers.Add(modifier);
            if (saveNow && Id != 0)
            {
                DataManager.InsertStatsModifier(modifier);
            }
            return true;
        }

        /// <summary>
        /// Removes every modifier with this name; false when there was none.
        /// </summary>
        public bool RemoveStatsModifier(string name)
        {
            return StatsModifiers.RemoveAll(m => m.Name == name) > 0;
        }

        /// <summary>
        /// One line per bonus behind the stat ("CS" or "EP"), e.g. "+5 Kaistar".
        /// </summary>
        public string ModifiersStringList(string statsType)
        {
            return string.Join("\n", GetModifiers(statsType).Select(m => m.GetValueForFightPage()));
        }

        /// <summary>
        /// The stored modifiers of the stat together with those that come from the rank and the
        /// equipment.
        /// </summary>
        private List<StatsModifier> GetModifiers(string statsType)
        {
            var modifiers = new List<StatsModifier>();
            var level = (int)KaiMasteryLevel;
            var carried = (Items ?? new List<Item>()).Where(it => !it.IsConfiscated).ToList();
            if (statsType == "CS")
            {
                if (level != 0)
                {
                    modifiers.Add(new StatsModifier("Kai rank", statsType, level));
                }
                var weapon = EquippedWeapon;
                if (weapon != null)
                {
                    if (weapon.ChangeCS != 0)
                    {
                        modifiers.Add(new StatsModifier(weapon.Name, statsType, weapon.ChangeCS));
                    }
                    if (weapon.WeaponType != null && HasActiveDiscipline(BL.Disciplines.GrandWeaponmastery) && MasteredWeapons.Contains(weapon.WeaponType.Value))
                    {
                        modifiers.Add(new StatsModifier(EnumUtils.StringValueOf(BL.Disciplines.GrandWeaponmastery), statsType, WeaponmasteryBonus));
                    }
                }
                modifiers.AddRange(carried.Where(IsWornSpecialItem).Where(it => it.ChangeCS != 0)
                    .Select(it => new StatsModifier(it.Name, statsType, it.ChangeCS)));
            }
            else if (statsType == "EP")
            {
                if (level != 0)
                {
                    modifiers.Add(new StatsModifier("Kai rank", statsType, level * 2));
                }
                modifiers.AddRange(carried.Where(IsWornSpecialItem).Where(it => it.ChangeEND != 0)
                    .Select(it => new StatsModifier(it.Name, statsType, it.ChangeEND)));
            }
            modifiers.AddRange((StatsModifiers ?? new List<StatsModifier>()).Where(m => m.StatsType == statsType));
            return modifiers;
        }

        /// <summary>
        /// Special Items that are not wielded or used up give their bonuses just by being carried.
        /// </summary>
        private static bool IsWornSpecialItem(Item item)
        {
            return item.StorageType == StorageType.Special && item.WeaponType == null && item.ItemStatus != ItemStatus.Use;
        }
        #endregion

        #region Items
        public bool HasItem(string name)
        {
            return Items.Any(it => it.Name == name && !it.IsConfiscated);
        }

        /// <summary>
        /// Puts the item in the list of its storage type. Refused (false, nothing changes) when the
        /// list has no room left for its size. An item made to be wielded is taken in hand when no
        /// weapon is.
        /// </summary>
        public bool AddItem(Item item)
        {
            if (UsedRoom(item.StorageType) + item.Size > Capacity(item.StorageType))
            {
                return false;
            }
            PutItem(item);
            return true;
        }

        /// <summary>
        /// Adds all the items without asking for room: heroes being built and bundles that are
        /// taken whole.
        /// </summary>
        public void AddItemRange(List<Item> items)
        {
            foreach (var item in items)
            {
                PutItem(item);
            }
        }

        /// <summary>
        /// Drops this item; a dropped quiver takes its arrows with it.
        /// </summary>
        public bool RemoveItem(Item item)
        {
            if (item == null || !Items.Remove(item))
            {
                return false;
            }
            GetList(item.StorageType).Remove(item);
            item.IsEquipped = false;
            if (Arrows > MaxArrowCapacity && item.Name != null && item.Name.Contains("Quiver"))
            {
                Arrows = MaxArrowCapacity;
            }
            return true;
        }

        /// <summary>
        /// Drops the first carried item with this name; false when there is none.
        /// </summary>
        public bool RemoveItem(string name)
        {
            return RemoveItem(Items.FirstOrDefault(it => it.Name == name && !it.IsConfiscated));
        }

        public void RemoveItemRange(List<Item> items)
        {
            foreach (var item in items)
            {
                RemoveItem(item);
            }
        }

        /// <summary>
        /// Takes a carried weapon in hand, putting down the one held before.
        /// </summary>
        public void EquipWeapon(Item item)
        {
            if (item == null || !Items.Contains(item) || item.IsConfiscated)
            {
                return;
            }
            foreach (var other in Items.Where(it => it.IsEquipped && it != item))
            {
                other.IsEquipped = false;
            }
            item.IsEquipped = true;
        }

        public void UnequipWeapon()
        {
            foreach (var item in Items.Where(it => it.IsEquipped))
            {
                item.IsEquipped = false;
            }
        }

        /// <summary>
        /// Uses an item from the hero's lists and says whether it was used up:
        /// - a Use item restores its ENDURANCE (refused at full ENDURANCE);
        /// - a Meal is eaten, and an item eaten with a Meal takes a Meal with it;
        /// - a Potion of Karmo doubles the current ENDURANCE until RemoveKarmoEffect.
        /// A confiscated item, or one with no use, is refused.
        /// </summary>
        public async Task<bool> UseItem(Item item)
        {
            if (item == null || item.IsConfiscated || !Items.Contains(item))
            {
                return false;
            }
            if (item.Name.Contains("Karmo"))
            {
                EnduranceCurrent *= 2;
                RemoveItem(item);
                return true;
            }
            if (item.IsMeal)
            {
                RestoreEndurance(item.ChangeEND);
                RemoveItem(item);
                return true;
            }
            if (item.UsableWithMeal)
            {
                var meal = Items.FirstOrDefault(it => it.IsMeal && !it.IsConfiscated);
                if (meal == null)
                {
                    await UserInterfaceHelper.DisplayAlert("No Meal", $"{item.Name} can only be eaten with a Meal.", "OK");
                    return false;
                }
                RemoveItem(meal);
                RestoreEndurance(item.ChangeEND);
                RemoveItem(item);
                return true;
            }
            if (item.ItemStatus == ItemStatus.Use)
            {
                if (item.ChangeEND > 0 && EnduranceCurrent >= EnduranceBaseCurrent)
                {
                    await UserInterfaceHelper.DisplayAlert("Full ENDURANCE", $"Your ENDURANCE is already at its maximum, so the {item.Name} would be wasted.", "OK");
                    return false;
                }
                RestoreEndurance(item.ChangeEND);
                RemoveItem(item);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ends the Potion of Karmo's doubling: the ENDURANCE left is halved (rounded up, never
        /// above the maximum) and its label leaves the EP modifiers.
        /// </summary>
        public void RemoveKarmoEffect()
        {
            EnduranceCurrent = Math.Min((EnduranceCurrent + 1) / 2, EnduranceBaseCurrent);
            RemoveStatsModifier(KarmoModifierName);
        }

        /// <summary>
        /// The items are taken away: out of the lists and of no use until they are given back.
        /// </summary>
        public void ConfiscateItems(List<Item> items)
        {
            foreach (var item in items.Where(it => Items.Contains(it) && !it.IsConfiscated).ToList())
            {
                item.IsConfiscated = true;
                GetList(item.StorageType).Remove(item);
            }
        }

        /// <summary>
        /// Gives back every confiscated item. A weapon that was in hand is taken in hand again
        /// unless another one is held now.
        /// </summary>
        public void RetrieveConfiscatedItems()
        {
            var held = EquippedWeapon;
            foreach (var item in Items.Where(it => it.IsConfiscated).ToList())
            {
                item.IsConfiscated = false;
                if (held != null && item.IsEquipped)
                {
                    item.IsEquipped = false;
                }
                held = held ?? (item.IsEquipped ? item : null);
                var list = GetList(item.StorageType);
                list.Add(item);
                item.Position = list.Count;
            }
        }

        /// <summary>
        /// Numbers the items of a list 1, 2, ... in the order shown.
        /// </summary>
        public void SetItemsPositions(ObservableCollection<Item> items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].Position = i + 1;
            }
        }

        /// <summary>
        /// Brings the sizes of the items of a profile from before sizes existed (stored as 0) up to
        /// date, and stores the profile with its flag set.
        /// </summary>
        public void SetCorrectItemSizes()
        {
            foreach (var item in Items)
            {
                item.Size = ItemSizes.TryGetValue(item.Name ?? "", out int size) ? size : 1;
            }
            ItemsSizeCheckDone = true;
            if (Id != 0)
            {
                DataManager.UpdateCharacterWithChildren(this);
            }
        }

        /// <summary>
        /// Items that do not take one place: bulky ones take two, trinkets, keys and papers none.
        /// </summary>
        private static readonly Dictionary<string, int> ItemSizes = new Dictionary<string, int>
        {
            { "Rope", 2 }, { "Blanket", 2 }, { "Kai Clothes", 2 },
            { "Talisman of Defiance", 0 }, { "Iron Key", 0 }, { "Platinum Amulet", 0 }, { "Bronze Disc", 0 },
            { "Andarin Bloodstone", 0 }, { "Xi-die", 0 }, { "Riverboat Ticket", 0 }, { "Sadanzo's Scroll", 0 },
            { "Tehda Key", 0 }, { "Skull-Tor Wristband", 0 }, { "Battle-map", 0 }, { "Alether berries", 0 },
            { "Tiger Ring", 0 }, { "Wardstone", 0 }, { "Kenga's Ring", 0 }, { "Black Amulet", 0 }
        };

        private void PutItem(Item item)
        {
            item.CharId = Id;
            Items.Add(item);
            if (!item.IsConfiscated)
            {
                var list = GetList(item.StorageType);
                list.Add(item);
                item.Position = list.Count;
            }
            if (item.IsEquipped && EquippedWeapon != item)
            {
                item.IsEquipped = false;
            }
            if (item.ItemStatus == ItemStatus.Equip && item.WeaponType != null && EquippedWeapon == null && !item.IsConfiscated)
            {
                item.IsEquipped = true;
            }
        }

        private int UsedRoom(StorageType storageType)
        {
            return Items.Where(it => it.StorageType == storageType && !it.IsConfiscated).Sum(it => it.Size);
        }

        private int Capacity(StorageType storageType)
        {
            switch (storageType)
            {
                case StorageType.Weapon:
                    return WeaponsCapacity;
                case StorageType.Special:
                    return SpecialItemsCapacity;
                default:
                    return BackpackCapacity;
            }
        }

        private ObservableCollection<Item> GetList(StorageType storageType)
        {
            switch (storageType)
            {
                case StorageType.Weapon:
                    return WeaponsObs;
                case StorageType.Special:
                    return SpecialItemsObs;
                default:
                    return BackpackObs;
            }
        }
        #endregion

        #region Endurance
        /// <summary>
        /// Restores ENDURANCE up to the maximum; never lowers it.
        /// </summary>
        public void RestoreEndurance(int points)
        {
            if (points <= 0 || EnduranceCurrent >= EnduranceBaseCurrent)
            {
                return;
            }
            EnduranceCurrent = Math.Min(EnduranceCurrent + points, EnduranceBaseCurrent);
        }

        /// <summary>
        /// Curing: one ENDURANCE point back for a section passed without combat, while the hero
        /// lives, is wounded and has cured fewer than 10 points in this adventure.
        /// </summary>
        public bool TryCuring()
        {
            if (EnduranceCurrent <= 0 || CuredPoints >= MaxCuredPoints || EnduranceCurrent >= EnduranceBaseCurrent)
            {
                return false;
            }
            EnduranceCurrent++;
            CuredPoints++;
            return true;
        }
        #endregion

        #region Coins
        public int GetCurrencyAmmount(CurrencyTypes currency)
        {
            switch (currency)
            {
                case CurrencyTypes.GoldCrowns:
                    return GoldCrowns;
                case CurrencyTypes.Nobles:
                    return Nobles;
                case CurrencyTypes.Lunes:
                    return Lunes;
                case CurrencyTypes.Rens:
                    return Rens;
                case CurrencyTypes.Ains:
                    return Ains;
                case CurrencyTypes.Torqs:
                    return Torqs;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Adds (or with a negative amount takes) coins of one currency. Coins that do not fit in
        /// the belt pouch are thrown away, and the purse never goes below zero.
        /// </summary>
        public void ChangeCoinsAmmount(int amount, CurrencyTypes currency)
        {
            if (amount > 0)
            {
                var fitting = (int)Math.Floor((BeltPouchCapacity - UsedPouchSpace()) / Rate(currency));
                amount = Math.Min(amount, Math.Max(0, fitting));
            }
            SetCurrencyAmmount(currency, Math.Max(0, GetCurrencyAmmount(currency) + amount));
        }

        /// <summary>
        /// Changes coins by an amount given in Gold Crowns, paid or received in the currency given,
        /// e.g. -3 in Lunes takes 12 Lunes.
        /// </summary>
        public void ChangeCoinsAmmountConvert(int goldCrowns, CurrencyTypes currency)
        {
            ChangeCoinsAmmount((int)Math.Round(goldCrowns / Rate(currency)), currency);
        }

        public void EraseAllMoney()
        {
            foreach (CurrencyTypes currency in Enum.GetValues(typeof(CurrencyTypes)))
            {
                SetCurrencyAmmount(currency, 0);
            }
        }

        /// <summary>
        /// Half of the coins of every currency are lost; an odd coin is lost too.
        /// </summary>
        public void EraseHalfCoins()
        {
            foreach (CurrencyTypes currency in Enum.GetValues(typeof(CurrencyTypes)))
            {
                SetCurrencyAmmount(currency, GetCurrencyAmmount(currency) / 2);
            }
        }

        private void SetCurrencyAmmount(CurrencyTypes currency, int amount)
        {
            switch (currency)
            {
                case CurrencyTypes.GoldCrowns:
                    GoldCrowns = amount;
                    break;
                case CurrencyTypes.Nobles:
                    Nobles = amount;
                    break;
                case CurrencyTypes.Lunes:
                    Lunes = amount;
                    break;
                case CurrencyTypes.Rens:
                    Rens = amount;
                    break;
                case CurrencyTypes.Ains:
                    Ains = amount;
                    break;
                case CurrencyTypes.Torqs:
                    Torqs = amount;
                    break;
            }
        }

        /// <summary>
        /// Exchange rates in decimal, so that ten Rens make exactly one Gold Crown.
        /// </summary>
        private static decimal Rate(CurrencyTypes currency)
        {
            return (decimal)CurrencyHelper.GetCurrencyExchangeRate(currency);
        }

        private decimal UsedPouchSpace()
        {
            return Enum.GetValues(typeof(CurrencyTypes)).Cast<CurrencyTypes>().Sum(currency => GetCurrencyAmmount(currency) * Rate(currency));
        }
        #endregion

        #region Arrows
        /// <summary>
        /// Fills the quivers.
        /// </summary>
        public void ReplenishArrows()
        {
            Arrows = MaxArrowCapacity;
        }

        /// <summary>
        /// Half of the arrows are lost; an odd arrow is lost too.
        /// </summary>
        public void EraseHalfArrows()
        {
            Arrows /= 2;
        }
        #endregion

        /// <summary>
        /// Readies the hero for the next book once this one is finished: the per-adventure Curing
        /// and Deliverance are available again, the forfeited discipline comes back, wagers,
        /// confiscated items that were never given back and the saved game of the finished book
        /// are gone.
        /// </summary>
        public void ResetCharacter()
        {
            CuredPoints = 0;
            DeliveranceUsed = false;
            LostDiscipline = null;
            GoldCrownsWagered = 0;
            IsBowConfiscated = null;
            SavedGameBookSection = string.Empty;
            Items.RemoveAll(it => it.IsConfiscated);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
