using System;

/// <summary>
/// The bag, opened from the ready menu.
/// </summary>
[Serializable]
public class BagPanel : BasePanel
{
}
