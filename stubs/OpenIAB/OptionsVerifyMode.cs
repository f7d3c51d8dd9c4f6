// Stand-in for OpenIAB: OptionsVerifyMode, which purchase signatures are checked.
namespace OnePF
{
	public enum OptionsVerifyMode
	{
		VERIFY_ONLY_KNOWN,
	}
}
