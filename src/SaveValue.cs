using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One saved value, read from and written to PlayerPrefs under its key on every access, so it
/// always matches what PlayerPrefs holds. An absent key reads as the default. onChanged runs after a
/// write that changed the value.
/// </summary>
public class SaveValue<T>
{
    readonly string key;
    readonly T defaultValue;
    readonly Action<T> onChanged;

    public SaveValue(string key, T defaultValue, Action<T> onChanged = null)
    {
        this.key = key;
        this.defaultValue = defaultValue;
        this.onChanged = onChanged;
    }

    public T VALUE
    {
        get { return SaveData.Read(key, defaultValue); }
        set
        {
            bool changed = !EqualityComparer<T>.Default.Equals(VALUE, value);
            SaveData.Write(key, value);
            if (changed && onChanged != null)
            {
                onChanged(value);
            }
        }
    }
}

/// <summary>
/// A count that starts again from zero on each new local day: the day of the last write is saved
/// beside it.
/// </summary>
public class SaveDailyCount
{
    readonly string key;

    public SaveDailyCount(string key)
    {
        this.key = key;
    }

    static long Today
    {
        get { return DateTime.Now.Date.ToBinary(); }
    }

    public int VALUE
    {
        get
        {
            if (SaveData.Read(key + "_DAY", 0L) != Today)
            {
                return 0;
            }
            return SaveData.Read(key, 0);
        }
        set
        {
            SaveData.Write(key + "_DAY", Today);
            SaveData.Write(key, value);
        }
    }
}

/// <summary>
/// A time (DateTime binary) saved per shop slot tag.
/// </summary>
public class SaveTimeByTag
{
    readonly string key;

    public SaveTimeByTag(string key)
    {
        this.key = key;
    }

    public long LOAD(int tag)
    {
        return SaveData.Read(key + "_" + tag, 0L);
    }

    public void SAVE(long value, int tag)
    {
        SaveData.Write(key + "_" + tag, value);
    }
}
