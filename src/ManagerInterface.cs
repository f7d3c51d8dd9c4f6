/// <summary>
/// A manager that GameEngine keeps in AllManagers: it reports Ready once its data has arrived, then
/// is initialized, then post-initialized.
/// </summary>
public interface ManagerInterface
{
	bool Ready();
	void Initialize();
	void PostInitialize();
}
