/// <summary>
/// One scenario of Settings/Scenario.xml: its title and description text ids and its files.
/// </summary>
public class ScenarioInfo
{
	public string sTitleTxtId;
	public string sDescTxtId;
	public string sMapFile;
	public string sMapPrefab;
	public string sScenarioFile;
}
