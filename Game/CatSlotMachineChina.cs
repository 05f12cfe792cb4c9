using System;

/// <summary>
/// The slot machine shown when the language is Simplified Chinese.
/// </summary>
[Serializable]
public class CatSlotMachineChina : CatSlotMachine
{
}
