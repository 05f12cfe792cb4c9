using System;

/// <summary>
/// The options, opened from the ready menu.
/// </summary>
[Serializable]
public class OptionPanel : BasePanel
{
}
