using System;

/// <summary>
/// The revive countdown shown in play; panels closed over it resume the countdown.
/// </summary>
[Serializable]
public class CountDownMenu : BasePanel
{
}
