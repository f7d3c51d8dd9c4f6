/// <summary>
/// Gives a challenge template's fields, each read from and written to the base model's property
/// store under its own name, with setters private to the class. Rules is the encoded string that
/// BaseInProgress parses. Description is prefixed with "$" to look up localized text. RewardMin and
/// RewardMax bound the rolled reward, and Type keeps two active challenges from sharing a type.
/// </summary>
public class ChallengeDataModel : BaseDataModel
{
  public string Id
  {
    get
    {
      return this.GetProperty<string>(string.Empty, "Id");
    }
    private set
    {
      this.SetProperty<string>(value, "Id");
    }
  }

  public string Type
  {
    get
    {
      return this.GetProperty<string>(string.Empty, "Type");
    }
    private set
    {
      this.SetProperty<string>(value, "Type");
    }
  }

  public string Description
  {
    get
    {
      return this.GetProperty<string>(string.Empty, "Description");
    }
    private set
    {
      this.SetProperty<string>(value, "Description");
    }
  }

  public int RewardMin
  {
    get
    {
      return this.GetProperty<int>(0, "RewardMin");
    }
    private set
    {
      this.SetProperty<int>(value, "RewardMin");
    }
  }

  public int RewardMax
  {
    get
    {
      return this.GetProperty<int>(0, "RewardMax");
    }
    private set
    {
      this.SetProperty<int>(value, "RewardMax");
    }
  }

  public string Rules
  {
    get
    {
      return this.GetProperty<string>(string.Empty, "Rules");
    }
    private set
    {
      this.SetProperty<string>(value, "Rules");
    }
  }
}
