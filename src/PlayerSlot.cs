/*
 * Stores one save slot's player data in cloud-synced preference fields. The constructor creates
 * each field with a key that ends in the slot index, so slots keep separate values. Each property
 * reads and writes its field's Value directly. List and array properties are stored as a single
 * string joined with '$' through CloudOnceManager helpers. Each field gets either the Highest or
 * the Latest persistence type. Save stamps the save time and the cloud flag, then asks the cloud
 * provider's storage to save.
 */
using UnityEngine;
using System;
using Pribetor.CloudOnce.CloudPrefs;

public class PlayerSlot
{
    /// <summary>
    /// The index appended to every per-slot key in SetupCloudVars. Changing it after construction
    /// does not re-key the fields that already exist.
    /// </summary>
    public int Slot;

    // Our storage keys
    CloudString _Name;
    CloudCurrencyInt _Coin;
    CloudInt _WorldsUnlocked;
    CloudInt _LevelArmor;
    CloudInt _LevelPunch;
    CloudInt _LevelSpeed;
    CloudInt _SmartBomb;
    CloudInt _IntroSeen;
    CloudString _DailyDate;

    // Achievements
    CloudInt _AchieveCoin;
    CloudInt _AchieveDirt;
    CloudInt _AchieveWood;
    CloudInt _AchieveRock;
    CloudInt _AchieveSlug;
    CloudInt _AchieveStenchling;
    CloudInt _AchieveWorm;
    CloudInt _AchieveStenchmen;
    CloudInt _AchieveHank;
    CloudInt _AchieveBomb;
    CloudInt _AchieveRocket;
    CloudInt _AchieveLaser;
    CloudString _LevelStats;
    CloudString _Crud;
    CloudString _DynamicTutorials;

    /// <summary>
    /// These two are built in field initializers, which run before the constructor body. Their keys
    /// do not include Slot, so all PlayerSlot instances share the same two stored values.
    /// </summary>
    CloudString _LastSaveDate = new CloudString("Never", PersistenceType.Latest);
    CloudBool _CloudSaving = new CloudBool("CloudSaving", false, PersistenceType.Highest);

    public PlayerSlot(int slotIndex)
    {
        Slot = slotIndex;
        SetupCloudVars();
    }

    public string Name
    {
        set
        {
            _Name.Value = value;
        }
        get
        {
            return (_Name.Value);
        }
    }

    public int Coin
    {
        set
        {
            _Coin.Value = value;
        }
        get
        {
            return (_Coin.Value);
        }
    }

    public int WorldsUnlocked
    {
        set
        {
            _WorldsUnlocked.Value = value;
        }
        get
        {
            return (_WorldsUnlocked.Value);
        }
    }

    /// <summary>
    /// The getter decodes the stored '$'-joined string on every read. Only assigning a list through
    /// the setter writes it back to storage.
    /// </summary>
    public System.Collections.Generic.List<string> LevelStats
    {
        set
        {
            // For example, the list ["a","b"] would be stored as one string joined by '$', under
            // the key "LevelStats-Slot-N".
            _LevelStats.Value = CloudOnceManager.StringListToString(value, '$');
        }
        get
        {
            return (CloudOnceManager.StringToStringList(_LevelStats.Value, '$'));
        }
    }

    public System.Collections.Generic.List<string> Crud
    {
        set
        {
            _Crud.Value = CloudOnceManager.StringListToString(value, '$');
        }
        get
        {
            return (CloudOnceManager.StringToStringList(_Crud.Value, '$'));
        }
    }

    public int LevelArmor
    {
        set
        {
            _LevelArmor.Value = value;
        }
        get
        {
            return (_LevelArmor.Value);
        }
    }

    public int LevelPunch
    {
        set
        {
            _LevelPunch.Value = value;
        }
        get
        {
            return (_LevelPunch.Value);
        }
    }

    public int LevelSpeed
    {
        set
        {
            _LevelSpeed.Value = value;
        }
        get
        {
            return (_LevelSpeed.Value);
        }
    }

    public int SmartBomb
    {
        set
        {
            _SmartBomb.Value = value;
        }
        get
        {
            return (_SmartBomb.Value);
        }
    }

    /// <summary>
    /// Works the same way as LevelStats but for ints: the array is joined with '$' and parsed back
    /// through CloudOnceManager on each get.
    /// </summary>
    public int[] DynamicTutorials
    {
        set
        {
            _DynamicTutorials.Value = CloudOnceManager.IntArrayToString(value, '$');
        }
        get
        {
            return (CloudOnceManager.StringToIntArray(_DynamicTutorials.Value, '$'));
        }
    }


    public int IntroSeen
    {
        set
        {
            _IntroSeen.Value = value;
        }
        get
        {
            return (_IntroSeen.Value);
        }
    }

    public string DailyDate
    {
        set
        {
            _DailyDate.Value = value;
        }
        get
        {
            return (_DailyDate.Value);
        }
    }

    public int AchieveCoin
    {
        set
        {
            _AchieveCoin.Value = value;
        }
        get
        {
            return (_AchieveCoin.Value);
        }
    }
    public int AchieveDirt
    {
        set
        {
            _AchieveDirt.Value = value;
        }
        get
        {
            return (_AchieveDirt.Value);
        }
    }
    public int AchieveWood
    {
        set
        {
            _AchieveWood.Value = value;
        }
        get
        {
            return (_AchieveWood.Value);
        }
    }
    public int AchieveRock
    {
        set
        {
            _AchieveRock.Value = value;
        }
        get
        {
            return (_AchieveRock.Value);
        }
    }
    public int AchieveSlug
    {
        set
        {
            _AchieveSlug.Value = value;
        }
        get
        {
            return (_AchieveSlug.Value);
        }
    }
    public int AchieveStenchling
    {
        set
        {
            _AchieveStenchling.Value = value;
        }
        get
        {
            return (_AchieveStenchling.Value);
        }
    }
    public int AchieveWorm
    {
        set
        {
            _AchieveWorm.Value = value;
        }
        get
        {
            return (_AchieveWorm.Value);
        }
    }
    public int AchieveStenchmen
    {
        set
        {
            _AchieveStenchmen.Value = value;
        }
        get
        {
            return (_AchieveStenchmen.Value);
        }
    }
    public int AchieveHank
    {
        set
        {
            _AchieveHank.Value = value;
        }
        get
        {
            return (_AchieveHank.Value);
        }
    }
    public int AchieveBomb
    {
        set
        {
            _AchieveBomb.Value = value;
        }
        get
        {
            return (_AchieveBomb.Value);
        }
    }
    public int AchieveRocket
    {
        set
        {
            _AchieveRocket.Value = value;
        }
        get
        {
            return (_AchieveRocket.Value);
        }
    }
    public int AchieveLaser
    {
        set
        {
            _AchieveLaser.Value = value;
        }
        get
        {
            return (_AchieveLaser.Value);
        }
    }

    public bool CloudSaving
    {
        set
        {
            _CloudSaving.Value = value;
        }
        get
        {
            return (_CloudSaving.Value);
        }
    }

    public string LastSaveDate
    {
        set
        {
            _LastSaveDate.Value = value;
        }
        get
        {
            return (_LastSaveDate.Value);
        }
    }

    void SetupCloudVars() 
    {
        // Keys follow the pattern "<Field>-Slot-<index>". For Slot 2 this gives "Name-Slot-2",
        // which keeps the data of different slots apart in storage.
        _Name = new CloudString("Name-Slot-" + Slot, PersistenceType.Latest);
        // Coin is the only field that uses the currency type; the extra arguments false and 0 are
        // passed straight to that type's constructor.
        _Coin = new CloudCurrencyInt("Coin-Slot-" + Slot, false, 0);
        // Progress and achievement counters use Highest, while names, dates and the encoded
        // strings use Latest; the persistence type is chosen field by field.
        _WorldsUnlocked = new CloudInt("WorldsUnlocked-Slot-" + Slot, PersistenceType.Highest);
        _LevelArmor = new CloudInt("LevelArmor-Slot-" + Slot, PersistenceType.Highest);
        _LevelPunch = new CloudInt("LevelPunch-Slot-" + Slot, PersistenceType.Highest);
        _LevelSpeed = new CloudInt("LevelSpeed-Slot-" + Slot, PersistenceType.Highest);
        _SmartBomb = new CloudInt("SmartBomb-Slot-" + Slot, PersistenceType.Highest);
        _IntroSeen = new CloudInt("IntroSeen-Slot-" + Slot, PersistenceType.Highest);
        _DailyDate = new CloudString("DailyDate-Slot-" + Slot, PersistenceType.Latest);
        _AchieveCoin = new CloudInt("AchieveCoin-Slot-" + Slot, PersistenceType.Highest);
        _AchieveDirt = new CloudInt("AchieveDirt-Slot-" + Slot, PersistenceType.Highest);
        _AchieveWood = new CloudInt("AchieveWood-Slot-" + Slot, PersistenceType.Highest);
        _AchieveRock = new CloudInt("AchieveRock-Slot-" + Slot, PersistenceType.Highest);
        _AchieveSlug = new CloudInt("AchieveSlug-Slot-" + Slot, PersistenceType.Highest);
        _AchieveStenchling = new CloudInt("AchieveStenchling-Slot-" + Slot, PersistenceType.Highest);
        _AchieveWorm = new CloudInt("AchieveWorm-Slot-" + Slot, PersistenceType.Highest);
        _AchieveStenchmen = new CloudInt("AchieveStenchmen-Slot-" + Slot, PersistenceType.Highest);
        _AchieveHank = new CloudInt("AchieveHank-Slot-" + Slot, PersistenceType.Highest);
        _AchieveBomb = new CloudInt("AchieveBomb-Slot-" + Slot, PersistenceType.Highest);
        _AchieveRocket = new CloudInt("AchieveRocket-Slot-" + Slot, PersistenceType.Highest);
        _AchieveLaser = new CloudInt("AchieveLaser-Slot-" + Slot, PersistenceType.Highest);
        _LevelStats = new CloudString("LevelStats-Slot-" + Slot, PersistenceType.Latest);
        _Crud = new CloudString("Crud-Slot-" + Slot, PersistenceType.Latest);
        _DynamicTutorials = new CloudString("DynamicTutorials-Slot-" + Slot, PersistenceType.Latest);
    }

    public void Save()
    {
        // DateTime.Now.ToString() produces local time in the current culture's format, so the
        // stored text can differ between devices.
        LastSaveDate = DateTime.Now.ToString();
        CloudSaving = true;
        // Both assignments above happen before the storage save, so the updated timestamp and flag
        // are part of the same save.
        Pribetor.CloudOnce.Cloud.Provider.Storage.Save();
    }

}
