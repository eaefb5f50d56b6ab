/*
 * Moves between the start, home, level and game screens inside one canvas by swapping panel
 * instances instead of loading scenes. A single instance survives scene loads and tracks the
 * visible panel. Each navigation method creates a new panel from its prefab under the root canvas
 * and hands it to SwitchScene, which slides the old panel out and the new one in over 0.3 s, then
 * destroys the old one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneSwitch : MonoBehaviour
{
	public Canvas m_RootCanvas;

	public GameObject m_HomePanelPrefab;

	public GameObject m_LevelPanelPrefab;

	public GameObject m_GamePanelPrefab;

	public GameObject m_StartPanelPrefab;

	private GameObject m_currentPanel;

	private static SceneSwitch s_instance;

	public static SceneSwitch instance{
		get{ return s_instance; }
	}

    void Awake()
    {
		if (s_instance == null) {
			s_instance = this;
		} else if (s_instance != this) {
			// A duplicate removes itself, so the first instance keeps the panels.
			Destroy (gameObject);
		}

		DontDestroyOnLoad (gameObject);
    }

	// Use this for initialization
	void Start ()
	{
        // The start panel becomes m_currentPanel, which every later switch slides out.
        m_currentPanel = Instantiate(m_StartPanelPrefab);
        m_currentPanel.transform.SetParent(m_RootCanvas.transform, false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public void HomeToLevel ()
	{
		GameObject levelPanel = Instantiate(m_LevelPanelPrefab);
		// Passing false keeps the prefab's layout relative to the canvas instead of its world
		// position.
		levelPanel.transform.SetParent(m_RootCanvas.transform, false);
		SwitchScene(m_currentPanel, levelPanel, true);
	}

	public void LevelToHome ()
	{
		GameObject homePanel = Instantiate(m_HomePanelPrefab);
		homePanel.transform.SetParent(m_RootCanvas.transform, false);
		SwitchScene(m_currentPanel, homePanel, false);
	}

	public void LevelToGame ()
	{
		GameObject gamePanel = Instantiate(m_GamePanelPrefab);
		gamePanel.transform.SetParent(m_RootCanvas.transform, false);
		SwitchScene(m_currentPanel, gamePanel, true);
	}

	public void GameToLevel ()
	{
		GameObject levelPanel = Instantiate(m_LevelPanelPrefab);
		levelPanel.transform.SetParent(m_RootCanvas.transform, false);
		SwitchScene(m_currentPanel, levelPanel, false);
	}

	/// <summary>
	/// Creates a fresh game panel rather than reusing the current one, so the game screen sets
	/// itself up anew.
	/// </summary>
	public void GotoNextLevel ()
	{
		GameObject gamePanel = Instantiate(m_GamePanelPrefab);
		gamePanel.transform.SetParent(m_RootCanvas.transform, false);
		SwitchScene(m_currentPanel, gamePanel, true);
	}

	private void SwitchScene(GameObject fromPanel, GameObject toPanel, bool direction){
        RectTransform rtfrom = fromPanel.GetComponent<RectTransform>();
        RectTransform rtto = toPanel.GetComponent<RectTransform>();

        float width = m_RootCanvas.GetComponent<RectTransform>().rect.size.x;
        // With a width of 1080 and direction true, the new panel starts at x 1080 and slides to 0
        // while the old panel moves from 0 to -1080; false mirrors this.
        rtto.anchoredPosition = new Vector2(direction ? width : -width, 0);

        // The new panel is current at once, so a switch started during a slide slides it away; the
        // old panel is destroyed after the 0.3 s tween ends.
        m_currentPanel = toPanel;
        rtfrom.DOAnchorPosX((direction ? -width : width), 0.3f).SetEase(Ease.OutExpo).OnComplete(()=>{
            Destroy(fromPanel);
        });

        rtto.DOAnchorPosX(0, 0.3f).SetEase(Ease.OutExpo);
	}
}
