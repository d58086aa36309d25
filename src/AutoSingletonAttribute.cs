/*
 * Marks a class, at most once, with an auto-create flag and an optional resource path.
 */
using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class AutoSingletonAttribute : Attribute
{
    public bool autoCreate;
    public string resPath;

    public AutoSingletonAttribute(bool _autoCreate, string _resPath = "")
    {
        autoCreate = _autoCreate;
        resPath = _resPath;
    }
}
