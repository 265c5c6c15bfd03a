/*
 * Implements an editable sign. Its text is typed into an input field, copied to every attached
 * TextMeshPro label and saved per level, keyed by the sign's world position. While the field is
 * selected, game input is disabled and eatInput is set, and CloseUI restores both. Save and Load
 * run on building save and load events, which Awake subscribes and OnDestroy unsubscribes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Signpost : MonoBehaviour
{
    public GameObject uiGroup;
    public TextMeshPro[] textMesh;
    public TMP_InputField inputField;

    public string signText;

    public void SelectText()
    {
        PlayerInfo.eatInput = true;
        GameInputManager.DisableGameInput();
    }

    public void DselectText()
    {
        PlayerInfo.eatInput = false;
        GameInputManager.EnableGameInput();
    }

	private void Awake()
	{
		EventHandler.SaveBuilding += Save;
		EventHandler.AfterBuildingLoad += Load;
		
	}

	private void OnDestroy()
	{
		EventHandler.SaveBuilding -= Save;
		EventHandler.AfterBuildingLoad -= Load;
	}

	public void SetText()
    {
        signText = inputField.text;
        for (int i = 0; i < textMesh.Length; i++)
        {
            textMesh[i].text = inputField.text;
        }
    }

    public void OpenUI()
    {
        uiGroup.SetActive(true);
    }

    public void CloseUI()
    {

        uiGroup.SetActive(false);
        DselectText();
    }

    private void Save()
    {
        // Signs at the same position share one key, so the last one to save overwrites the others.
        SerializableVector3 key = new SerializableVector3(transform.position);
        SaveManager.activeLevelData.signs[key] = signText;
    }

    private void Load()
    {
        SerializableVector3 key = new SerializableVector3(transform.position);
        // A sign with no saved entry keeps its current text.
        if(SaveManager.activeLevelData.signs.TryGetValue(key, out string text))
        {
			inputField.text = text;
			SetText();
		}
    }
}
