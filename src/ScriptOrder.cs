using System;

/// <summary>
/// ScriptOrder attribute forces the script to be executed before and after other scripts.
/// The execution priority helps to sear side effects in Awake and Start methods.
/// </summary>
public class ScriptOrder : Attribute
{
    public int order;

    public ScriptOrder(int order)
    {
        this.order = order;
    }
}
