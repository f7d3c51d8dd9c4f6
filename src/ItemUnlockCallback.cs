/// <summary>
/// Reports how an item unlock went: whether it succeeded, and an error message.
/// </summary>
public delegate void ItemUnlockCallback(bool success, string errorMessage);
