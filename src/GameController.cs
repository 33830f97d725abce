/*
 * Runs a voxel paint-by-number scene. A model file is loaded into one child object per voxel, a
 * palette of toggles is built, and taps, long-presses and drags paint voxels whose color index
 * matches the selected toggle. Progress is tracked by decrementing MVImporter.colorCountArray and
 * saved as a list of painted voxels. Pressing OK saves, renders a thumbnail, hides the voxels and
 * replays the painted ones while a capture camera records a video; OnCaptureEnd then shows the
 * share panel. Share, save and HD-screenshot actions use the captured paths, and interstitial ads
 * depend on subscription, remote config counters and painting progress.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using PrineLia;

public class GameController : MonoBehaviour
{
	public StoreController sc;
	/// <summary>
	/// Counts low-progress exits to the home scene that showed no ad; static so it survives scene
	/// reloads, and reset to 0 when an ad is shown.
	/// </summary>
	static int clickBackButtonTimes = 0;
	/// <summary>
	/// Static share counter; an interstitial is shown when it is an exact multiple of the remote
	/// config interval, both after saving and on returning to the app from a share.
	/// </summary>
	private static int ClickShareTimes = 0;
	/// <summary>
	/// Set when a share or save is started and cleared on the next resume, so only a return from
	/// sharing can trigger the share ad.
	/// </summary>
	private static bool IsClicKShare = false;

	public GameObject commentDialog;
	public GameObject shareText;

	public Camera mainCamera;
	GameObject mainGameObject;
	public CaptureController captureCamController;

	public Material correctMat;
	public Material initMat;

	/// <summary>
	/// Zoom range pushed into TBPinchZoom by ResetCamera; FixedUpdate normalizes the current zoom
	/// against it, and ResetCamera raises the maximum for large models.
	/// </summary>
	float minZoomValue;
	float maxZoomValue = 40f;

	public float defaultFov = 60.0f;

	public GameObject colorBtnPrefab;
	public GameObject eraseBtnPrefab;
	public GameObject bottomContent;
	public RectTransform sv;

	public Sprite allPaintSprite;
	public Sprite paintedSprite;

	public FaderControl fade;
	public CanvasGroup inGameGroup;
	public CanvasGroup shareGroup;

	/// <summary>
	/// -2 means no color selected, -1 means the eraser, and any other value is a palette index
	/// compared against each voxel's colorIndex.
	/// </summary>
	int currentColorIndex;
	/// <summary>
	/// Painted voxels in the order they were painted; this order is saved to disk and is also the
	/// order in which the recorded video reveals them.
	/// </summary>
	List<MVVoxel> currentPaintedVoxelList = new List<MVVoxel>();
	Dictionary<int, int> colorCountDict = new Dictionary<int, int>();

	MVVoxModel voxModel;
	bool voxfileLoaded = false;

	public FingerGestures fingerGesture;
	TBPinchZoom cameraPinchZoom;
	TBOrbit cameraOrbit;

	string currentFilename = string.Empty;
	string capturedVideoPath = string.Empty;
	string capturedImagePath = string.Empty;
	public Texture2D[] sprites;
	public Texture2D[] androidLogoSprite;

	public Color[] backgroundColors;

	public GameObject tutorialPanel;
	public GameObject renderingPanel;
	public GameObject renderingFinishedPanel;
	public GameObject saveFinishedPanel;
	public GameObject clipFinishedPanel;

	UIShaker btnShaker;

	public SimpleObjectPooler pooler;
	public GameObject snowEffect;
	/// <summary>
	/// Also set to -1 by OnOK while the replay is recorded, and FixedUpdate ignores Escape in that
	/// state.
	/// </summary>
	int gameState = 0; // 0 : paint,  1: save
	public UnityEngine.PostProcessing.PostProcessingBehaviour cameraEffect1;
	public UnityEngine.PostProcessing.PostProcessingBehaviour cameraEffect2;
	public Animator lightingEffect;
	public AudioClip[] clips;
	/// <summary>
	/// FixedUpdate writes the zoom-based _TexValue only while this is true; CaptureStillImg clears
	/// it so it can force _TexValue to 0 for the thumbnail render.
	/// </summary>
	bool autoSetTextureValue = true;
	Texture2D iconTexture;
	Texture2D hdCaptureTexture;
	AudioSource audioSource;

	// for android sharing
	AndroidJavaClass UnityPlayer;
	AndroidJavaObject currentActivity;
	AndroidJavaObject context;
	AndroidJavaObject shareUtils;

	/// <summary>
	/// Sum of all color counts after loading; used as the denominator when progress is measured as
	/// a fraction of unpainted voxels.
	/// </summary>
	int totalVoxelCount = 0;

	/// <summary>
	/// Turned off by PlayBack so taps cannot change the paint during the recorded replay, and back
	/// on in RestorePaint.
	/// </summary>
	bool enableTapping = true;
	/// <summary>
	/// True only after a successful long-press has handed dragging over from camera orbiting to
	/// painting; OnDragPaint reverses the handover when the drag ends.
	/// </summary>
	bool isDragPainting = false;

	public Texture2D waterMarkTexture;
	public Canvas weekFreeCanvas;
	public Canvas captureFrameCanvas;
	public RawImage captureRawImg;
	public StoreController IOSStore;

	public StoreController AndroidStore;

	string hdPicName;

	public GameObject backBtn;
	public GameObject resetCameraBtn;
	public Image OKBtnImage;

	/// <summary>
	/// Subscribes to the purchase refresh event (undone in OnDisable), hides every overlay panel
	/// and picks a random background color. It then chooses the model path: a test file in the
	/// persistent Model folder, replaced by the selected model's local path when GobalController
	/// exists. Finally it starts the loading coroutine.
	/// </summary>
	void Start()
	{
		if (IAPManager.instance != null)
		{
			IAPManager.instance.onRefreshList += RefreshPurchaseStatus;
		}

		captureFrameCanvas.enabled = false;
		weekFreeCanvas.enabled = false;

		GPAdsManager.MoveUp = false;
		captureCamController.EnablePostImgEffect(false);
        if(GPGameHelper.IsSupportAdvancedEffect())
        {
            cameraEffect1.enabled = false;
        }
        else
        {
			cameraEffect1.enabled = false;
		}

		snowEffect.SetActive(false);
		gameState = 0;

		renderingPanel.SetActive(false);
		renderingFinishedPanel.SetActive(false);
		tutorialPanel.SetActive(false);
		saveFinishedPanel.SetActive(false);
		clipFinishedPanel.SetActive(false);
		audioSource = GetComponent<AudioSource>();
		btnShaker = OKBtnImage.GetComponent<UIShaker>();
		btnShaker.Pause();

		backBtn.SetActive(true);
		resetCameraBtn.SetActive(false);
		OKBtnImage.gameObject.SetActive(false);

		// Random.Range with ints excludes the upper bound, so the index stays inside
		// backgroundColors, which needs at least one entry.
		int rnd = Random.Range(0, backgroundColors.Length);
		mainCamera.backgroundColor = backgroundColors[rnd];

		string path = GPGameHelper.GetFolderInPersist("Model");
		path = Path.Combine(path, "VOXEL3"); // test file

		if (GobalController.instance != null) // for debug mode
		{
			path = GobalController.instance.selectedInfo.persistentModelLocalUrl;
		}

		StartCoroutine(LoadVoxRoutine(path));
		InitNativePlugin();
	}

	/// <summary>
	/// Does nothing for subscribers or when the remote config disables banners; otherwise it shows
	/// the banner and raises the palette scroll view by 100 units on both edges so the banner does
	/// not cover it.
	/// </summary>
	void ShowBannerView()
	{
		if (IAPManager.instance.IsSubscribeUser())
		{
			return;
		}
		if (!RemoteConfig._showBanner_config)
		{
			return;
		}
		GPAdsManager.ShowBanner();
		sv.offsetMax = new Vector2(0, 100);
		sv.offsetMin = new Vector2(0, 100);
	}
	void InitNativePlugin()
	{
		// Only on Android does this set up the activity context and the native share helper; every
		// share and clipboard method depends on context and shareUtils being set here.
		if (Application.platform == RuntimePlatform.Android)
        {
            UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            if (UnityPlayer == null)
            {
                return;
            }
            currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
            shareUtils = new AndroidJavaObject("com.prinelia.imagetovideo.ShareUtils");
            shareUtils.CallStatic("initShareUtils");
        }
	}

	/// <summary>
	/// Destroys any previous model, then builds a new one with the unpainted material and sums the
	/// per-color voxel counts. The order matters: ResetCamera needs voxModel and mainGameObject,
	/// and LoadLastPaintedData must decrement the counts before CreatePalletePanel reads them to
	/// mark finished colors. voxfileLoaded keeps FixedUpdate from reading zoom values before the
	/// camera is set up.
	/// </summary>
	IEnumerator LoadVoxRoutine(string filePath)
	{
		voxfileLoaded = false;
		currentFilename = filePath;

		if (mainGameObject != null)
		{
			GameObject.Destroy(mainGameObject);
		}

		GameObject go = new GameObject();
		go.name = Path.GetFileNameWithoutExtension(filePath);
		voxModel = go.AddComponent<MVVoxModel>();
		voxModel.voxMaterial = initMat;
		voxModel.LoadVOXFile(filePath, string.Empty, true);
		for (int i = 0; i < MVImporter.colorCountArray.Length; i++)
		{
			totalVoxelCount += MVImporter.colorCountArray[i];
		}
		mainGameObject = go;

		ResetCamera();
		LoadLastPaintedData();

		CreatePalletePanel(voxModel.vox.palatte);
		voxfileLoaded = true;

		// show tutorial
		int tutalShowed = PlayerPrefs.GetInt("tutalShowed", 0);
		if (tutalShowed == 0)
		{
			yield return new WaitForSeconds(0.2f);
			tutorialPanel.gameObject.SetActive(true);
			PlayerPrefs.SetInt("tutalShowed", 1);
			PlayerPrefs.Save();
		}
		else
		{
			tutorialPanel.gameObject.SetActive(false);
		}
		yield return null;
	}

	/// <summary>
	/// Reads one voxel per line as four comma-separated bytes, x, y, z and colorIndex, and skips
	/// empty lines. For example, the line "3,0,12,5" adds voxel (3, 0, 12) with color 5, lowers
	/// colorCountArray[5] by one and gives child "Voxel (3, 0, 12)" the painted material. A value
	/// outside 0 to 255 or a line with fewer than four fields makes byte.Parse or the indexing
	/// throw.
	/// </summary>
	void LoadLastPaintedData()
	{
		currentPaintedVoxelList.Clear();
		string folder = GPGameHelper.GetFolderInPersist(".pad");

		string fileName = Path.GetFileNameWithoutExtension(currentFilename) + ".dat";
		fileName = Path.Combine(folder, fileName);
		if (File.Exists(fileName)) // load last painted data
		{
			string[] voxelStrings = File.ReadAllLines(fileName);
			for (int i = 0; i < voxelStrings.Length; i++)
			{
				string line = voxelStrings[i];
				if (line.Length > 0)
				{
					string[] subData = line.Split(',');
					MVVoxel vox = new MVVoxel();
					vox.x = byte.Parse(subData[0]);
					vox.y = byte.Parse(subData[1]);
					vox.z = byte.Parse(subData[2]);
					vox.colorIndex = byte.Parse(subData[3]);
					currentPaintedVoxelList.Add(vox);
					MVImporter.colorCountArray[vox.colorIndex]--;
				}
			}

			if (currentPaintedVoxelList.Count > 0)
			{

				for (int i = 0; i < currentPaintedVoxelList.Count; i++)
				{
					MVVoxel vox = currentPaintedVoxelList[i];

					string voxelName = string.Format("Voxel ({0}, {1}, {2})", vox.x, vox.y, vox.z);
					Transform trans = mainGameObject.transform.Find(voxelName);
					if (trans)
					{
						trans.gameObject.SetActive(true);
						Renderer rendr = trans.GetComponent<Renderer>();
						rendr.material = correctMat;
					}
				}
			}
		}

		// Runs even when no save file exists, so the OK button always matches the progress that
		// was just loaded.
		SetOKBtnStatus();
	}

	/// <summary>
	/// save each cube's painted status
	/// </summary>
	public void SaveLastPaintedData()
	{
		// Overwrites the whole file with one ToString line per painted voxel, or with an empty
		// file when nothing is painted. LoadLastPaintedData parses each line as four
		// comma-separated bytes, so the file only reloads if MVVoxel.ToString writes that form.
		string folder = GPGameHelper.GetFolderInPersist(".pad");
		string fileName = Path.GetFileNameWithoutExtension(currentFilename) + ".dat";
		fileName = Path.Combine(folder, fileName);

		string data = string.Empty;
		for (int i = 0; i < currentPaintedVoxelList.Count; i++)
		{
			data += currentPaintedVoxelList[i].ToString();
			data += '\n';
		}
		File.WriteAllText(fileName, data);
	}


	/// <summary>
	/// Rebuilds the palette bar: first the eraser toggle, then one toggle per used palette index.
	/// Each color toggle is named with its palette index, so its click handler can parse the
	/// selection and SetColorToggleOK can find it by name, while its label shows the 1-based
	/// position. Colors with no voxels left are then marked done, all toggles are switched off and
	/// the selection is set to -2.
	/// </summary>
	void CreatePalletePanel(Color[] palatte)
	{
		float scaleValue = 1.5f;

		foreach (Transform child in bottomContent.transform)
		{
			GameObject.Destroy(child.gameObject);
		}

		GameObject eraseBtnItem = GameObject.Instantiate(eraseBtnPrefab);
		Toggle eraseToggle = eraseBtnItem.GetComponent<Toggle>();
		eraseToggle.transform.SetParent(bottomContent.transform);
		eraseToggle.transform.localScale = Vector3.one * scaleValue;
		eraseToggle.group = bottomContent.GetComponent<ToggleGroup>();
		eraseToggle.isOn = false;
		eraseToggle.onValueChanged.AddListener((bool b) =>
		{
			if (eraseToggle.isOn)
			{
				currentColorIndex = -1;
				// The Frame child is the visible selection outline; it is switched on and off here
				// by hand, alongside the toggle state.
				eraseToggle.transform.Find("Background/Checkmark/Frame").gameObject.SetActive(true);
				HilightCurrentColor();
			}
			else
			{
				eraseToggle.transform.Find("Background/Checkmark/Frame").gameObject.SetActive(false);
			}
		});


		for (int i = 0; i < MVImporter.usedPallate.Count; i++)
		{
			int colorIndex = MVImporter.usedPallate[i];

			GameObject colorBtn = GameObject.Instantiate(colorBtnPrefab);
			colorBtn.name = (string.Empty + colorIndex);
			Toggle colorToggle = colorBtn.GetComponent<Toggle>();
			colorBtn.transform.Find("Background").GetComponent<Image>().color = palatte[colorIndex];
			colorBtn.transform.Find("Background/Checkmark").GetComponent<Image>().color = palatte[colorIndex];
			colorBtn.transform.Find("Label").GetComponent<Text>().text = (string.Empty + (i + 1));
			colorBtn.transform.SetParent(bottomContent.transform);
			colorBtn.transform.localScale = Vector3.one * scaleValue;

			colorToggle.group = bottomContent.GetComponent<ToggleGroup>();

			// click color toggle
			colorToggle.onValueChanged.AddListener((bool b) =>
			{
				if (colorToggle.isOn)
				{
					// The toggle name is the palette index set above, so parsing it recovers the
					// color this button paints.
					currentColorIndex = int.Parse(colorToggle.name);

					colorBtn.transform.Find("Background/Checkmark/Frame").gameObject.SetActive(true);
					HilightCurrentColor();
				}
				else
				{
					colorBtn.transform.Find("Background/Checkmark/Frame").gameObject.SetActive(false);
				}
			});
			colorToggle.isOn = false;

		}

		RectTransform scrollRect = bottomContent.GetComponent<RectTransform>();
		int usedPalleteCount = MVImporter.usedPallate.Count;
		// The content width grows with the palette size. For 5 colors it is 200 + 6 × 136 + 5 × 80
		// = 1416 units, which keeps the last button reachable by scrolling.
		float summaryWidth = 200 + (usedPalleteCount + 1) * 136 + 80 * usedPalleteCount;
		scrollRect.sizeDelta = new Vector2(summaryWidth, scrollRect.sizeDelta.y);

		for (int i = 0; i < MVImporter.colorCountArray.Length; i++)
		{
			if (MVImporter.colorCountArray[i] == 0)
			{
				SetColorToggleOK(i, true);
			}
		}
		bottomContent.GetComponent<ToggleGroup>().SetAllTogglesOff();
		// -2 matches no byte colorIndex, so HilightCurrentColor below resets every voxel to full
		// opacity.
		currentColorIndex = -2;
		HilightCurrentColor();
	}

	/// <summary>
	/// Walks every voxel child and sets the alpha of its mesh vertex colors to 0.7 when the voxel's
	/// color index equals the current selection, and to 1 otherwise. With the eraser (-1) or no
	/// selection (-2) nothing can match a byte index, so every voxel becomes opaque again.
	/// </summary>
	void HilightCurrentColor()
	{
		if (mainGameObject == null)
		{
			return;
		}

		foreach (Transform child in mainGameObject.transform)
		{
			MVVoxel vox = child.GetComponent<MVVoxModelVoxel>().voxel;
			Mesh m = child.GetComponent<MeshFilter>().mesh;
			Vector3[] verts = m.vertices;
			Color[] colors = m.colors;

			if (vox.colorIndex == currentColorIndex)
			{
				for (int i = 0; i < verts.Length; i++)
				{
					colors[i].a = 0.7f;
				}
				m.colors = colors;
			}
			else
			{
				for (int i = 0; i < verts.Length; i++)
				{
					colors[i].a = 1f;
				}
				m.colors = colors;
			}
		}
	}

	/// <summary>
	/// Paints only when the selected color equals the voxel's own color and the voxel is not
	/// already in the painted list. It then swaps the voxel to the painted material, lowers that
	/// color's remaining count, marks the toggle done at zero, plays the hit effect and calls
	/// onComplete. A wrong color or the eraser changes nothing here, unlike OnTap, and the OK
	/// button is refreshed in every case.
	/// </summary>
	void PaintCube(RaycastHit raycastHit, System.Action onComplete = null)
	{
		Renderer rendr = raycastHit.collider.GetComponent<Renderer>();
		MVVoxel vox = raycastHit.collider.GetComponent<MVVoxModelVoxel>().voxel;
		byte midx = vox.colorIndex;

		if (currentColorIndex == midx)
		{
			if (currentPaintedVoxelList.IndexOf(vox) == -1)
			{
				rendr.material = correctMat;
				currentPaintedVoxelList.Add(vox);
				MVImporter.colorCountArray[currentColorIndex]--;
				if (MVImporter.colorCountArray[currentColorIndex] == 0)
				{
					SetColorToggleOK(currentColorIndex, true);
				}
				FireClickEffect(raycastHit.point);
				if (onComplete != null)
				{
					onComplete.Invoke();
				}
			}
		}

		SetOKBtnStatus();
	}

	/// <summary>
	/// Runs only after a long-press has enabled drag painting. When the gesture ends or fails, the
	/// orbit camera's drag recognizer, found by its event name "OnDrag", is re-enabled; otherwise
	/// it casts a ray at the pointer each update and paints whatever voxel lies under it.
	/// </summary>
	void OnDragPaint(DragGesture gesture)
	{
		if (!isDragPainting)
		{
			return;
		}

		if (gesture.State == GestureRecognitionState.Ended || gesture.State == GestureRecognitionState.Failed)
		{
			List<GestureRecognizer> gestures = new List<GestureRecognizer>(cameraOrbit.GetComponents<GestureRecognizer>());
			DragRecognizer dragGesture = gestures.Find(r => r.EventMessageName == "OnDrag") as DragRecognizer;
			dragGesture.enabled = true;
			isDragPainting = false;
			return;
		}

		RaycastHit raycastHit = new RaycastHit();

		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out raycastHit))
		{
			PaintCube(raycastHit, null);
		}
	}

	/// <summary>
	/// A long-press on a cube starts drag painting only if that press actually paints a voxel,
	/// because the handover sits in PaintCube's onComplete. A press on a wrong or already painted
	/// voxel leaves dragging to the camera orbit.
	/// </summary>
	void OnLongPress(LongPressGesture gesture)
	{
		bool bHit = false;
		RaycastHit raycastHit = new RaycastHit();

		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out raycastHit))
		{
			if (raycastHit.collider.tag == "Cube")
			{
				bHit = true;
			}
		}

		if (bHit)
		{
			PaintCube(raycastHit, () =>
			{
				List<GestureRecognizer> gestures = new List<GestureRecognizer>(cameraOrbit.GetComponents<GestureRecognizer>());
				DragRecognizer dragGesture = gestures.Find(r => r.EventMessageName == "OnDrag") as DragRecognizer;
				dragGesture.enabled = false;
				isDragPainting = true;
			});
		}
	}

	/// <summary>
	/// Handles three cases for a tapped cube: a matching color paints it as in PaintCube, the
	/// eraser restores the unpainted material, and any other selection, including none, plays the
	/// error clip.
	/// </summary>
	void OnTap(TapGesture gesture)
	{
		if (!enableTapping)
		{
			return;
		}

		bool bHit = false;
		RaycastHit raycastHit = new RaycastHit();

		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out raycastHit))
		{
			if (raycastHit.collider.tag == "Cube")
			{
				bHit = true;
			}
		}


		if (bHit)
		{
			Renderer rendr = raycastHit.collider.GetComponent<Renderer>();
			MVVoxel vox = raycastHit.collider.GetComponent<MVVoxModelVoxel>().voxel;
			byte midx = vox.colorIndex;

			if (currentColorIndex == midx)
			{
				if (currentPaintedVoxelList.IndexOf(vox) == -1)
				{
					rendr.material = correctMat;
					currentPaintedVoxelList.Add(vox);
					MVImporter.colorCountArray[currentColorIndex]--;
					if (MVImporter.colorCountArray[currentColorIndex] == 0)
					{
						SetColorToggleOK(currentColorIndex, true);
					}

					FireClickEffect(raycastHit.point);
				}
			}
			else if (currentColorIndex == -1) // erase color painted
			{
				rendr.material = initMat;
				// The material is reset even on a voxel that was never painted, but the count is
				// restored only when the voxel was in the list, so erasing twice cannot raise a
				// count above its starting value.
				if (currentPaintedVoxelList.IndexOf(vox) > -1)
				{
					currentPaintedVoxelList.Remove(vox);
					MVImporter.colorCountArray[midx]++;
					SetColorToggleOK(midx, false);
				}
			}
			else
			{
				if (audioSource)
				{
					audioSource.clip = clips[0];
					audioSource.Play();
				}
			}
		}

		SetOKBtnStatus();
	}

	/// <summary>
	/// Takes an object from the pooler, places it at the hit point and starts a coroutine that
	/// deactivates it after one second.
	/// </summary>
	void FireClickEffect(Vector3 pos)
	{
		GameObject obj = pooler.GetPooledGameObject();
		obj.transform.localScale = Vector3.one;
		obj.transform.position = pos;
		obj.SetActive(true);
		StartCoroutine(DestroyEffectRoutine(obj));
	}

	IEnumerator DestroyEffectRoutine(GameObject obj)
	{
		yield return new WaitForSeconds(1.0f);
		obj.SetActive(false);
	}

	/// <summary>
	/// Finds a palette toggle by its name, which is the palette index, and swaps its number label
	/// for the OK mark, or back again. If no toggle has that name, nothing happens.
	/// </summary>
	void SetColorToggleOK(int colorIndex, bool ok)
	{
		Transform child = bottomContent.transform.Find(string.Empty + colorIndex);
		if (child)
		{
			child.Find("Background/OKmark").gameObject.SetActive(ok);
			child.Find("Label").gameObject.SetActive(!ok);
		}
	}

	/// <summary>
	/// True only when no color has a positive remaining count; the loop checks every entry instead
	/// of stopping at the first one above zero.
	/// </summary>
	bool IsAllColorPainted()
	{
		bool bAllColorFinish = true;

		for (int i = 0; i < MVImporter.colorCountArray.Length; i++)
		{
			if (MVImporter.colorCountArray[i] > 0)
			{
				bAllColorFinish = false;
			}
		}

		return bAllColorFinish;
	}

	/// <summary>
	/// True when the unpainted fraction is strictly below 1 − paintedPercent. With 200 voxels and
	/// paintedPercent 0.2, 150 unpainted gives 0.75 &lt; 0.8, so it returns true, while 170
	/// unpainted gives 0.85 and returns false.
	/// </summary>
	bool IsPercentColorsPainted(float paintedPercent)
	{
		int allUnPainted = 0;
		for (int i = 0; i < MVImporter.colorCountArray.Length; i++)
		{
			allUnPainted += MVImporter.colorCountArray[i];
		}

		float unPaintedPercent = 1.0f - paintedPercent;
		if ((float)allUnPainted / totalVoxelCount < unPaintedPercent)
		{
			return true;
		}
		return false;
	}
	
	 /// <summary>
	 /// Double version of the same test, used with the remote-config percentage in
	 /// ShowAdsInBackHome.
	 /// </summary>
	 bool IsPercentColorsPainted(double paintedPercent)
	{
		int allUnPainted = 0;
		for (int i = 0; i < MVImporter.colorCountArray.Length; i++)
		{
			allUnPainted += MVImporter.colorCountArray[i];
		}

		double unPaintedPercent = 1.0 - paintedPercent;
		if ((double)allUnPainted / totalVoxelCount < unPaintedPercent)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Keeps the OK button hidden until more than 20% of voxels are painted. After that it shows
	/// the shaking all-painted sprite when every color is finished, or the still painted sprite
	/// otherwise.
	/// </summary>
	void SetOKBtnStatus()
	{
		bool IsShowPanel = IsPercentColorsPainted(0.2f);
		if (IsShowPanel)
		{
			OKBtnImage.gameObject.SetActive(true);
		}
		else
		{
			OKBtnImage.gameObject.SetActive(false);
			return;
		}

		bool IsAllPainted = IsAllColorPainted();
		if (IsAllPainted)
		{
			OKBtnImage.gameObject.SetActive(true);
			OKBtnImage.sprite = allPaintSprite;
			btnShaker.Resume();
		}
		else if (currentPaintedVoxelList.Count > 0)
		{
			OKBtnImage.gameObject.SetActive(true);
			OKBtnImage.sprite = paintedSprite;
			btnShaker.Pause();
		}
		else
		{
			OKBtnImage.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the banner once, as soon as it has loaded. After the model is loaded, it turns the
	/// pinch zoom into a 0 to 1 value: with a range of 0 to 40 and a zoom of 4 the value is 0.1, so
	/// the back button still shows. This value drives the back and reset-camera buttons, the global
	/// _TexValue shader value and the orbit speed, which drops from 45 to 22.5 once the value
	/// reaches 0.5.
	/// </summary>
	void FixedUpdate()
	{
		if (GPAdsManager.isBannerLoaded && !GPAdsManager.MoveUp)
		{
			ShowBannerView();
			GPAdsManager.MoveUp = true;
		}

		if (!voxfileLoaded)
		{
			return;
		}

		float alpha = (cameraPinchZoom.ZoomAmount - minZoomValue) / (maxZoomValue - minZoomValue);

		if (alpha <= 0.1f)
		{
			backBtn.SetActive(true);
			resetCameraBtn.SetActive(false);
		}
		else
		{
			backBtn.SetActive(false);
			resetCameraBtn.SetActive(true);
		}

		if (cameraPinchZoom && autoSetTextureValue)
		{
			Shader.SetGlobalFloat("_TexValue", alpha);
		}

		if (cameraOrbit)
		{
			float t = Mathf.Clamp(alpha, 0f, 0.5f);
			cameraOrbit.yawSensitivity = 45.0f * (1.0f - t);
			cameraOrbit.pitchSensitivity = 45.0f * (1.0f - t);
		}

		// background button
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (gameState == 0) // paint game
			{
				OnBackHome();
			}
			else if (gameState == 1) // save game
			{
				OnBackToGame();
			}
		}
	}

	// tap OK button, then stop painting, replay to indicate painted voxels
	public void OnOK()
	{
        GPAdsManager.HideBanner();
		bool bAllColorFinish = IsAllColorPainted();
		Analytics.CustomEvent("AllColorPainted", new Dictionary<string, object>
			{
					{ "AllColorPainted", bAllColorFinish }
		});
		gameState = -1;

		string vname = Path.GetFileNameWithoutExtension(currentFilename);
		if (ResourceUtil.instance != null)
		{
			if (ResourceUtil.instance.tagItemList.Contains(vname))
			{
				snowEffect.SetActive(true);
			}
		}

		SaveLastPaintedData();
		if (ResourceUtil.instance != null)
		{
			ResourceUtil.instance.SaveLike(vname);
		}
		CaptureStillImg(currentFilename);

		fade.FadeOutPanel(inGameGroup, PlayBack);
	}

	/// <summary>
	/// Hides the capture camera, share text and every voxel, then switches back to the in-game
	/// panel; RestorePaint, run after the switch, shows the voxels again.
	/// </summary>
	public void OnBackToGame()
	{
		captureCamController.gameObject.SetActive(false);

		shareText.SetActive(false);
		snowEffect.SetActive(false);
		if (mainGameObject)
		{
			foreach (Transform child in mainGameObject.transform)
			{
				child.gameObject.SetActive(false);
			}
		}

		fade.SwichPanel(shareGroup, inGameGroup, null, RestorePaint);
	}

	public void OnBackHomeDirectly()
	{
		ShowAdsInBackHome();
		SceneManager.LoadScene("Home");
	}

	/// <summary>
	/// Subscribers never see this ad. The progress threshold is 0.05, or the remote value divided
	/// by 100 when that value is 0 or more, so 30 becomes 0.3. Enough progress always shows an
	/// interstitial. Otherwise a counter decides: with a limit of 2, the first two exits raise it
	/// to 1 and 2, and the third shows the ad and resets it to 0.
	/// </summary>
	void ShowAdsInBackHome()
	{
		if (IAPManager.instance.IsSubscribeUser())
		{
			return;
		}

		double percent = 0.05;
		if (RemoteConfig._completeProgress_config >= 0)
		{
			percent = RemoteConfig._completeProgress_config / 100.0;
		}
		if (IsPercentColorsPainted(percent))
		{
			UnityEngine.Debug.LogError("达到百分之" + percent + "展示广告");
			GPAdsManager.ShowInterstitial("interstitial");
		}
		else
		{
			if (clickBackButtonTimes >= RemoteConfig._interstitialTimes_config)
			{
				GPAdsManager.ShowInterstitial("interstitial");
				UnityEngine.Debug.LogError("满足次数展示广告" + clickBackButtonTimes);
				clickBackButtonTimes = 0;
			}
			else
			{
				clickBackButtonTimes++;
				UnityEngine.Debug.LogError("不满足次数展示广告" + clickBackButtonTimes);
			}
		}
	}

	/// <summary>
	/// Saves progress, the like and a thumbnail only when something is painted or the model was
	/// already liked, so an untouched model leaves no files behind. It then runs the ad check and
	/// loads the home scene.
	/// </summary>
	public void OnBackHome()
	{
		bool needSave = false;

		string vname = Path.GetFileNameWithoutExtension(currentFilename);
		if (currentPaintedVoxelList.Count > 0 || ResourceUtil.instance.likeList.IndexOf(vname) > -1)
		{
			needSave = true;
		}

		if (needSave)
		{
			SaveLastPaintedData();
			ResourceUtil.instance.SaveLike(vname);
			CaptureStillImg(currentFilename);
		}

		ShowAdsInBackHome();
		SceneManager.LoadScene("Home");
	}

	/// <summary>
	/// Returns to the painting state: shows every voxel, re-enables tapping, stops the automatic
	/// spin and shows the banner again.
	/// </summary>
	public void RestorePaint()
	{
		gameState = 0;
		if (mainGameObject)
		{
			foreach (Transform child in mainGameObject.transform)
			{
				child.gameObject.SetActive(true);
			}
		}
		enableTapping = true;
		if (cameraOrbit)
		{
			cameraOrbit.SetYawing(false, 30);
		}
		ShowBannerView();
	}

	/// <summary>
	/// Shows the saved notice for one second, then checks whether the save should be followed by an
	/// ad.
	/// </summary>
	IEnumerator SaveFinishedRoutine()
	{
		saveFinishedPanel.SetActive(true);
		yield return new WaitForSeconds(1.0f);
		saveFinishedPanel.SetActive(false);
		ShowSaveAds();
	}

	void ShowSaveAds()
	{
		// Saving does not increase ClickShareTimes, so while the counter is 0 every save shows the
		// ad, because 0 is a multiple of any interval.
		if (ClickShareTimes % RemoteConfig._share_callback_interstitial_config == 0)
		{
			UnityEngine.Debug.LogError("展示广告======ClickShareTimes=====" + ClickShareTimes + "RemoteConfig._share_callback_interstitial_config====" + RemoteConfig._share_callback_interstitial_config);
			GPAdsManager.ShowInterstitial("interstitial");
		}
		else
		{
			UnityEngine.Debug.LogError("不展示广告====ClickShareTimes=====" + ClickShareTimes + "RemoteConfig._share_callback_interstitial_config====" + RemoteConfig._share_callback_interstitial_config);
		}
	}
	IEnumerator ClipFinishedRoutine()
	{
		clipFinishedPanel.SetActive(true);
		yield return new WaitForSeconds(1.0f);
		clipFinishedPanel.SetActive(false);
	}

	/// <summary>
	/// On Android, returns the first of these fixed storage roots that exists; on other platforms,
	/// or when none exists, it returns an empty string.
	/// </summary>
	public static string GetAndroidInternalFilesDir()
	{
		string[] potentialDirectories = new string[]
		{
			"/mnt/sdcard",
			"/sdcard",
			"/storage/sdcard0",
			"/storage/sdcard1",
		};

		if (Application.platform == RuntimePlatform.Android)
		{
			for (int i = 0; i < potentialDirectories.Length; ++i)
			{
				if (Directory.Exists(potentialDirectories[i]))
				{
					return potentialDirectories[i];
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// With an empty root, Path.Combine returns just the folder name, which is a relative path. An
	/// empty result comes only from an IOException; other exceptions from creating the folder are
	/// not caught.
	/// </summary>
	string GetExternalMediaFolder(string name)
	{
		string destFolder = Path.Combine(GetAndroidInternalFilesDir(), name);
		try
		{
			if (!Directory.Exists(destFolder)) Directory.CreateDirectory(destFolder);
		}
		catch (IOException ex)
		{
			Debug.Log(ex);
			return string.Empty;
		}
		return destFolder;
	}

	/// <summary>
	/// Type 0 copies the captured image and any other value copies the video. The destination
	/// folder depends on whether the file ends in .png, and an existing copy is overwritten. This
	/// sets the share flag but leaves the share counter unchanged.
	/// </summary>
	public void OnClickSave(int type)
	{
		string path = (type == 0 ? capturedImagePath : capturedVideoPath);

		IsClicKShare = true;
		clipFinishedPanel.SetActive(false);

		Analytics.CustomEvent("OnClickSave", new Dictionary<string, object>
			{
					{ "Tag", "OnClickSave" }
			});

		string origin = path;
		string fileName = Path.GetFileName(origin);

		string folderName = GetExternalMediaFolder("VoxelVideo");
		if (origin.EndsWith(".png"))
		{
			folderName = GetExternalMediaFolder("VoxelImage");
		}

		if (!string.IsNullOrEmpty(folderName))
		{
			fileName = Path.Combine(folderName, fileName);
			File.Copy(origin, fileName, true);
			StartCoroutine(SaveFinishedRoutine());
		}

	}

	/// <summary>
	/// Always passes the video path, whatever was captured last, to the native share helper.
	/// </summary>
	public void OnClickFacebook()
	{
		Analytics.CustomEvent("OnClickFacebook", new Dictionary<string, object>
			{
					{ "Tag", "OnClickFacebook" }
			});

		shareUtils.CallStatic("shareToFacebook", context, capturedVideoPath);
	}

	/// <summary>
	/// Increases the share counter and sets the share flag, which PlayShareCallBackAds checks when
	/// the app comes back to the foreground.
	/// </summary>
	public void OnClickInstagram(int type)
	{
		string path = (type == 0 ? capturedImagePath : capturedVideoPath);

		ClickShareTimes++;
		IsClicKShare = true;
		Analytics.CustomEvent("OnClickInstagram", new Dictionary<string, object>
			{
					{ "Tag", "OnClickInstagram" }
			});

		shareUtils.CallStatic("shareToIns", context, path);
	}

	public void OnClickShare(int type)
	{
		string path = (type == 0 ? capturedImagePath : capturedVideoPath);

		ClickShareTimes++;
		IsClicKShare = true;
		Analytics.CustomEvent("OnClickShare", new Dictionary<string, object>
			{
					{ "Tag", "OnClickShare" }
			});

		shareUtils.CallStatic("shareMore", context, path);
	}

	/// <summary>
	/// Hides all voxels so the replay can reveal them one by one, blocks tapping, resets the
	/// camera, starts the automatic spin and launches the recording coroutine.
	/// </summary>
	public void PlayBack()
	{

		if (mainGameObject)
		{
			foreach (Transform child in mainGameObject.transform)
			{
				child.gameObject.SetActive(false);
			}
		}

		enableTapping = false;

		if (cameraOrbit)
		{
			ResetCamera();
			cameraOrbit.SetYawing(true, 30f);
		}
		StartCoroutine(PainterAndCaptureRoutine());

	}
	/// <summary>
	/// Needs voxModel and mainGameObject to be set. It places the orbit at 1.5 times the model's
	/// diagonal: a 20 × 20 × 10 model has a diagonal of 30, so the distance is 45. The maximum zoom
	/// becomes 60 for models of size 40 or more and 50 for size 30 or more; otherwise it keeps its
	/// previous value. Gesture input is off while the orbit and zoom are set up and turned back on
	/// afterwards.
	/// </summary>
	public void ResetCamera()
	{
		int sizeX = voxModel.vox.sizeX;
		int sizeY = voxModel.vox.sizeY;
		int sizeZ = voxModel.vox.sizeZ;
		int size = Mathf.Max(sizeX, Mathf.Max(sizeY, sizeZ));

		if (mainCamera)
		{
			fingerGesture.enabled = false;
			mainCamera.fieldOfView = defaultFov;
			cameraOrbit = mainCamera.GetComponent<TBOrbit>();
			cameraOrbit.target = mainGameObject.transform;
			float distance = 1.5f * Mathf.Sqrt(sizeX * sizeX + sizeY * sizeY + sizeZ * sizeZ);
			cameraOrbit.initialDistance = distance;
			cameraOrbit.Reset();

			if (size >= 40)
			{
				maxZoomValue = 60f;
			}
			else if (size >= 30)
			{
				maxZoomValue = 50f;
			}

			cameraPinchZoom = mainCamera.GetComponent<TBPinchZoom>();
			cameraPinchZoom.minZoomAmount = minZoomValue;
			cameraPinchZoom.maxZoomAmount = maxZoomValue;
			cameraPinchZoom.IdealZoomAmount = minZoomValue;
			fingerGesture.enabled = true;
		}
	}

	string GetSavedVideoPath()
	{
		string ret = Path.GetFileNameWithoutExtension(currentFilename) + ".mp4";
		ret = Path.Combine(GPGameHelper.GetFolderInTemp(".video"), ret);
		return ret;
	}
	/// <summary>
	/// Flow: 1. begin capture 2. painting cubes 3. show effect
	/// </summary>
	/// <returns></returns>
	IEnumerator PainterAndCaptureRoutine()
	{

		renderingPanel.SetActive(true);
		yield return new WaitForSeconds(0.2f);

		float framerate = 15; // fps
		string filename = GetSavedVideoPath();

		captureCamController.gameObject.SetActive(true);
		captureCamController.isFollowMainCamera = true;
		captureCamController.BeginCapture(filename);

		if (captureCamController.dumpedStillImage != null)
		{
			captureCamController.WriteTextureToVideo(captureCamController.dumpedStillImage);
		}
		int targetFrame = 100;
		int perframeCount = 1;
		int maxFrame = 120;

		if (currentPaintedVoxelList.Count > maxFrame)
		{
			targetFrame = maxFrame;
			perframeCount = (int)Mathf.Ceil((float)currentPaintedVoxelList.Count / targetFrame);
		}
		else
		{
			targetFrame = currentPaintedVoxelList.Count;
			perframeCount = 1;
		}
		int frameCount = 0;
		for (int i = 0; i < targetFrame; i++)
		{

			for (int j = frameCount; j < frameCount + perframeCount; j++)
			{
				if (j >= currentPaintedVoxelList.Count)
				{
					break;
				}
				MVVoxel vox = currentPaintedVoxelList[j];
				string voxelName = string.Format("Voxel ({0}, {1}, {2})", vox.x, vox.y, vox.z);
				Transform trans = mainGameObject.transform.Find(voxelName);
				if (trans)
				{
					trans.gameObject.SetActive(true);
					Renderer rendr = trans.GetComponent<Renderer>();
					rendr.material = correctMat;
				}
				// Set once for every revealed voxel, to request a captured frame from the capture
				// controller after this change.
				captureCamController.activeCapture = true;
			}
			frameCount += perframeCount;
			yield return new WaitForSeconds(1.0f / framerate);
		}

		for (int i = 0; i < 30; i++)
		{
			captureCamController.activeCapture = true;
			yield return new WaitForSeconds(1.0f / framerate);
		}

		for (int i = 0; i < androidLogoSprite.Length; i++)
		{
			captureCamController.WriteTextureToVideo(androidLogoSprite[i]);
			yield return new WaitForSeconds(1.0f / framerate);
		}

		// 停顿5帧
		yield return new WaitForSeconds(5.0f / framerate);

		captureCamController.FinishCapture();

		yield return new WaitForSeconds(5.0f / framerate);

		if (cameraOrbit)
		{
			cameraOrbit.SetYawing(false, 30);
		}
	}

	/// <summary>
	/// Renders the thumbnail into the Thumbnail folder, named after the model. It shows every voxel
	/// and places the capture camera at a fixed angle, at the orbit's starting distance along the
	/// reversed initial forward vector. During the render it sets _TexValue to 0 and keeps
	/// FixedUpdate from overwriting it, then allows FixedUpdate to drive it again.
	/// </summary>
	void CaptureStillImg(string filePath)
	{
		string fileName = Path.GetFileNameWithoutExtension(filePath);
		fileName = Path.Combine(GPGameHelper.GetFolderInPersist("Thumbnail"), fileName);

		if (!captureCamController.gameObject.activeSelf)
		{
			captureCamController.gameObject.SetActive(true);
		}

		if (mainGameObject)
		{
			foreach (Transform child in mainGameObject.transform)
			{
				child.gameObject.SetActive(true);
			}
		}

		captureCamController.isFollowMainCamera = false;
		captureCamController.stillImageCaptured = false;
		captureCamController.selfCamera.backgroundColor = Color.white;

		float dist = cameraOrbit.initialDistance;
		float yaw = -35.0f;
		float pitch = 22f;

		Vector3 ret = Vector3.zero - dist * cameraOrbit.initTransformForward;
		captureCamController.transform.rotation = Quaternion.Euler(pitch, yaw, 0.0f);
		captureCamController.transform.position = ret;
		captureCamController.selfCamera.fieldOfView = defaultFov - minZoomValue;

		autoSetTextureValue = false;
		Shader.SetGlobalFloat("_TexValue", 0.0f);

		captureCamController.capturedImagedName = fileName;
		captureCamController.captureStillImage = true;
		captureCamController.selfCamera.Render();
		autoSetTextureValue = true;
	}

	/// <summary>
	/// Frees unused assets and fades in the share panel, then shows the rendering-finished notice
	/// for one second. Only then does it set gameState to 1, so from that point Escape returns to
	/// painting. It ends by showing the review prompt when allowed.
	/// </summary>
	IEnumerator FinishRenderingRoutine()
	{
		Resources.UnloadUnusedAssets();

		fade.FadeInPanel(shareGroup, null);

		renderingPanel.SetActive(false);
		renderingFinishedPanel.SetActive(true);
		ShowShareText();
		yield return new WaitForSeconds(1.0f);
		renderingFinishedPanel.SetActive(false);
		gameState = 1;

		if (ShowCommmetDialog())
		{
			commentDialog.SetActive(true);
		}
	}

	/// <summary>
	/// 显示分享文字
	/// </summary>
	private void ShowShareText()
	{
		shareText.SetActive(true);
	}

	/// <summary>
	/// 是否显示评论dialog
	/// </summary>
	/// <returns></returns>
	private bool ShowCommmetDialog()
	{
		// Asks for a review only until the player has answered once and only while the remote
		// config enables it.
		if (PlayerPrefs.GetInt("commetKey", 0) == 0 && RemoteConfig._IsShowComment_config)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 拒绝评论
	/// </summary>
	public void RefuseComment()
	{
		// Storing 1 ensures the review prompt is never shown again.
		PlayerPrefs.SetInt("commetKey", 1);
		ShowShareText();
		commentDialog.SetActive(false);
	}

	public void ShareBuyClipboarManager()
	{
		// Uses the Android context from InitNativePlugin to put a fixed tag line on the system
		// clipboard, then shows the copied notice.
		AndroidJavaObject clipboard = context.Call<AndroidJavaObject>("getSystemService", "clipboard");
		AndroidJavaObject shareTags = new AndroidJavaObject("java.lang.String", "#voxel #voxelapp #voxelart #voxelworld #starcoloring @sample_studio");
		clipboard.Call("setText", shareTags);
		StartCoroutine(ClipFinishedRoutine());
	}

	/// <summary>
	/// 去评论
	/// </summary>
	public void GoCommment()
	{
		// Opens the store page and, as with refusing, marks the review prompt as answered.
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.dalbemex.voxelcoloring");
		PlayerPrefs.SetInt("commetKey", 1);
		ShowShareText();
		commentDialog.SetActive(false);
	}

	// last callback function
	public void OnCaptureEnd(string path)
	{
		// Stores the recorded video's path for the share buttons before the share panel is shown.
		capturedVideoPath = path;
		StartCoroutine(FinishRenderingRoutine());
	}
	public void OnClickCloseTutorial()
	{
		tutorialPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// On resume, the share ad check runs first and the flag is cleared afterwards, so only the
	/// first return after a share can trigger it.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (pause) //回到后台
		{
			UnityEngine.Debug.LogError("进入后台");
		}
		else // 切回前台
		{
			PlayShareCallBackAds();
			IsClicKShare = false;
		}
	}
	/// <summary>
	/// 切换回的时候判断是否要调用广告
	/// </summary>
	void PlayShareCallBackAds()
	{
		if (IAPManager.instance.IsSubscribeUser())
		{
			return;
		}
		if (IsClicKShare == true)
		{
			if (ClickShareTimes % RemoteConfig._share_callback_interstitial_config == 0)
			{
				GPAdsManager.ShowInterstitial("interstitial");
			}
		}
	}

	/// <summary>
	/// Makes sure the capture camera is active before the HD capture coroutine uses it.
	/// </summary>
	public void CaptureHDScreenShot()
	{
		if (!captureCamController.gameObject.activeSelf)
		{
			captureCamController.gameObject.SetActive(true);
		}
		StartCoroutine(CaptureHDScreenShotRoutine());
	}

	public void OnCloseCaptureFrame()
	{
		// Drops the reference to the HD texture so that Resources.UnloadUnusedAssets can free it.
		hdCaptureTexture = null;
		Resources.UnloadUnusedAssets();
		captureFrameCanvas.enabled = false;
	}
	/// <summary>
	/// Plays the flash animation and shutter sound and captures a 1024-pixel texture with post
	/// effects on. It then copies the pixels into a new 1024 × 1024 texture, which needs the
	/// capture to be that size. Non-subscribers get the watermark blended into the copy and shown
	/// as an overlay, while the preview keeps the unmarked capture. The PNG is named with seconds
	/// since the Unix epoch, and the frame animates in half a second later.
	/// </summary>
	IEnumerator CaptureHDScreenShotRoutine()
	{
		lightingEffect.Play("Lighting", -1, 0.0f);
		audioSource.clip = clips[1];
		audioSource.Play();

		captureCamController.EnablePostImgEffect(true);
		hdCaptureTexture = captureCamController.CaptureHDTexture(1024);
		Texture2D tex = new Texture2D(1024, 1024);
		tex.SetPixels(hdCaptureTexture.GetPixels());

		Transform waterMark = captureFrameCanvas.transform.Find("BackgroundImg/FrameImage/WaterMark");
		if (IAPManager.instance != null && IAPManager.instance.IsSubscribeUser())
		{
			waterMark.gameObject.SetActive(false);
		}
		else
		{
			waterMark.gameObject.SetActive(true);
			AddWatermark(tex, waterMarkTexture, 824, 20);
		}


		System.TimeSpan ts = System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
		long timeStamp = System.Convert.ToInt64(ts.TotalSeconds);

		hdPicName = Path.Combine(GPGameHelper.GetFolderInTemp("captured"), "VoxelImage" + timeStamp + ".png");
		File.WriteAllBytes(hdPicName, tex.EncodeToPNG());

		capturedImagePath = hdPicName;

		captureCamController.EnablePostImgEffect(false);
		captureRawImg.texture = hdCaptureTexture;

		yield return new WaitForSeconds(0.5f);
		Animator ani = captureFrameCanvas.GetComponent<Animator>();
		ani.Play("CaptureAppear", -1, 0.0f);
		captureFrameCanvas.enabled = true;
	}

	/// <summary>
	/// After a purchase refresh, hides the watermark overlay and, if an HD picture was saved,
	/// rewrites the same file from the unmarked capture so the shared image has no watermark.
	/// </summary>
	void RefreshPurchaseStatus()
	{
		Transform waterMark = captureFrameCanvas.transform.Find("BackgroundImg/FrameImage/WaterMark");
		waterMark.gameObject.SetActive(false);

		if (string.IsNullOrEmpty(hdPicName))
		{
			return;
		}
		File.WriteAllBytes(hdPicName, hdCaptureTexture.EncodeToPNG());
		capturedImagePath = hdPicName;
		captureRawImg.texture = hdCaptureTexture;
	}

	/// <summary>
	/// Alpha-blends the watermark onto the background starting at (startX, startY), changing the
	/// background in place and uploading it with Apply. The watermark must fit inside the
	/// background: on a 1024-wide image starting at x 824, it can be at most 200 pixels wide.
	/// </summary>
	public Texture2D AddWatermark(Texture2D background, Texture2D watermark, int startX, int startY)
	{
		for (int x = startX; x < watermark.width + startX; x++)
		{
			for (int y = startY; y < watermark.height + startY; y++)
			{
				Color bgColor = background.GetPixel(x, y);
				Color wmColor = watermark.GetPixel(x - startX, y - startY);
				Color final = Color.Lerp(bgColor, wmColor, wmColor.a);
				background.SetPixel(x, y, final);
			}
		}

		background.Apply();
		return background;
	}

	public void OnClickWatermarkClose()
	{
		weekFreeCanvas.enabled = true;
		// The store opens directly only when the saved value is exactly "true"; the default
		// "False" and any other value show the offer animation instead.
		if (PlayerPrefs.GetString("week_subscribed", "False") == "true")
		{
			OnClickDetails();
		}
		else
		{
			weekFreeCanvas.transform.GetChild(0).GetComponent<Animator>().Play("Open", -1, 0.0f);
		}
	}

	public void CloseWeekDialog()
	{
		weekFreeCanvas.enabled = false;
	}
	public void OnClickDetails()
	{
		weekFreeCanvas.enabled = false;
		AndroidStore.Open(true);
	}

	public void PurchaserWeek()
	{
		weekFreeCanvas.enabled = false;

		if (IAPManager.instance != null)
		{
			// Product index 0 is bought through the purchase manager; a successful purchase can
			// later call RefreshPurchaseStatus through the event subscribed in Start.
			IAPManager.instance.BuyProduct(0);
		}
	}
	void OnDisable()
	{
		if (IAPManager.instance != null)
		{
			// Removes the handler added in Start, so the purchase manager does not keep calling
			// into a destroyed controller.
			IAPManager.instance.onRefreshList -= RefreshPurchaseStatus;
		}
	}
}
