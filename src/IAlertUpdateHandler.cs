/// <summary>
/// Alert handler contract with component loading, an on/off flag and a refresh call.
/// </summary>
public interface IAlertUpdateHandler
{
    void LoadComponents();
    bool IsAlertOn { get; set; }
    void UpdateAlert();
}
