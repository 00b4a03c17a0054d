namespace BarModelUI.ViewModels {
/// <summary>
/// Interface defining operations that the main window view model should provide.
/// </summary>
public interface IMainWindowViewModel {
	void PlayModel(string source);
	void CloseModelPlayer();
	/// <summary>
	/// Called with the model that has just changed.
	/// </summary>
	void OnModelChanged(BarModel.BMModel model);
}
} // namespace
