/// <summary>
/// A scenario and its item on the scenario screen.
/// </summary>
public class ScenarioObject
{
	public ScenarioInfo info;
	public ScenarioItem item;
}
