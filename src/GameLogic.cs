/*
 * A Unity component that runs a three-state tap game: title menu, timed gameplay and game over.
 * SetGameState stores the state and, on entering gameplay, resets the timers. Update then counts
 * those timers down, spawns fruit or bad objects at a fixed interval and raycasts new touches to
 * add or remove time. OnGUI draws the menu and HUD for the current state from a 16×16 grid atlas.
 * Start requests an AdMob banner, and once it loads, real_screen_height shrinks so the bottom
 * buttons sit above it.
 */
using UnityEngine;

[RequireComponent(typeof(AdMobPlugin))]
public class GameLogic : MonoBehaviour
{
	public GameObject[] Fruits;
	public GameObject[] Bads;
	
	public const int GS_TITLE = 0;
	public const int GS_GAMEPLAY = 1;
	public const int GS_GAMEOVER = 2;
	private const int GRID_COUNT = 16;
	/// <summary>
	/// Fraction of the atlas width or height taken by one grid cell: 1/16 = 0.0625.
	/// </summary>
	private const float CELL_SIZE = 1.0f / GRID_COUNT;
	
	private const string AD_UNIT_ID = "YOUR_ADMOB_AD_UNIT_ID";
	private const string INTERSTITIAL_ID = "YOUR_ADMOB_AD_UNIT_ID";
	
	public Font MainFont;
	public Texture GUIAtlas;
	public AudioClip GoodClip;
	public AudioClip BadClip;
	
	private int game_state;
	private bool easy_game;
	private bool music_on;
	/// <summary>
	/// time is the countdown, time_indent is the time since the last spawn and real_time is the
	/// total survived, which is shown as the score.
	/// </summary>
	private float time;
	private float time_indent;
	private float time_to_generating;
	private float real_time;
	
	/// <summary>
	/// Bottom edge used to place the lower buttons; it starts at Screen.height and is reduced in
	/// HandleAdLoaded.
	/// </summary>
	private float real_screen_height;
	
	private AdMobPlugin admob;
	
	public void SetGameState(int a_new_state)
	{
		// Only entering gameplay resets the counters, so real_time keeps its value on game over
		// and can still be displayed.
		game_state = a_new_state;
		switch (game_state)
		{
		case GS_TITLE:
			break;
		case GS_GAMEPLAY:
			time = 100.0f;
			time_indent = 0.0f;
			time_to_generating = 0.78f;
			real_time = 0.0f;
			break;
		}
	}
	
	public void DrawTexture(Rect a_position,
		int a_x, int a_y, int a_width, int a_height,
		float a_angle)
	{
		// Grid rows are counted from the top but texture coordinates start at the bottom, so v is
		// flipped: a_y=0, a_height=4 gives v=(16-4-0)/16=0.75, height 0.25, the top four rows.
		Rect uvs = new Rect(CELL_SIZE * a_x, CELL_SIZE * (GRID_COUNT - a_height - a_y),
			CELL_SIZE * a_width, CELL_SIZE * a_height);
		
		GUIUtility.RotateAroundPivot(a_angle, a_position.center);
		GUI.DrawTextureWithTexCoords(a_position, GUIAtlas, uvs);
		// Resets the rotation so later GUI calls are not drawn rotated; any other matrix set
		// before this call is discarded too.
		GUI.matrix = Matrix4x4.identity;
	}
	
	public bool ShowImageButton(Rect a_position,
		int a_x, int a_y, int a_width, int a_height)
	{
		Rect uvs = new Rect(CELL_SIZE * a_x, CELL_SIZE * (GRID_COUNT - a_height - a_y),
			CELL_SIZE * a_width, CELL_SIZE * a_height);

		GUI.DrawTextureWithTexCoords(a_position, GUIAtlas, uvs);
		// An empty GUIStyle makes the button invisible, so only the atlas image shows; it returns
		// true on the click event.
		return GUI.Button(a_position, string.Empty, new GUIStyle());
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Removes any object that enters this object's trigger collider.
		Destroy(other.gameObject);
	}
	
	void OnGUI()
	{
		GUI.skin.font = MainFont;
		float half_width = 0.5f * Screen.width;
		float half_height = 0.5f * Screen.height;
		
		switch (game_state)
		{
		case GS_TITLE:
		{
			// The two title images sway by up to 7 degrees, with sine and cosine keeping them out
			// of phase.
			DrawTexture(new Rect(0.1f * half_width, 0.0f * half_width, 1.6f * half_width, 0.8f * half_width),
				0, 0, 8, 4, 7.0f * Mathf.Sin(0.7f * Time.time));
			DrawTexture(new Rect(0.3f * half_width, 0.0f * half_width + 0.6f * half_width, 1.6f * half_width, 0.8f * half_width),
				8, 0, 8, 4, 7.0f * Mathf.Cos(0.7f * Time.time));
			// The else-if chain handles at most one of the three buttons per GUI event.
			if (ShowImageButton(
					new Rect(half_width - 0.6f * half_width, real_screen_height - 1.3f * half_width, 1.2f * half_width, 0.4f * half_width),
					0, 4, 6, 2))
			{
				easy_game = true;
				SetGameState(GS_GAMEPLAY);
			}
			else if (ShowImageButton(
					new Rect(half_width - 0.6f * half_width, real_screen_height - 0.9f * half_width, 1.2f * half_width, 0.4f * half_width),
					6, 4, 6, 2))
			{
				easy_game = false;
				SetGameState(GS_GAMEPLAY);
			}
			else if (ShowImageButton(
					new Rect(half_width - 0.6f * half_width, real_screen_height - 0.5f * half_width, 1.2f * half_width, 0.4f * half_width),
					0, 8, 6, 2))
			{
				Application.Quit();
			}
			break;
		}
		case GS_GAMEPLAY:
		{
			DrawTexture(new Rect(0.0f, 0.0f * half_height, half_width, 0.33f * half_width),
				6, 8, 6, 2, 0.0f);
			DrawTexture(new Rect(half_width, 0.0f * half_height, half_width, 0.33f * half_width),
				6, 10, 6, 2, 0.0f);
			
			float font_size = 0.32f * half_width * 0.5f;
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUI.skin.label.fontSize = (int)font_size;
			GUI.contentColor = Color.white;
			GUI.Label(new Rect(0.12f * half_width, 0.1f * half_width, half_width, font_size),
				string.Empty + (int)time);
			GUI.Label(new Rect(half_width + 0.12f * half_width, 0.09f * half_width, half_width, font_size),
				string.Empty + (int)real_time);
			break;
		}
		case GS_GAMEOVER:
		{
			// rate pulses between 0.7 and 1.3 times half_width, scaling the button about the
			// screen centre.
			float rate = half_width + 0.3f * half_width * Mathf.Sin(3.5f * Time.time);
			if (ShowImageButton(new Rect(half_width - 0.9f * rate, half_height - 0.4f * rate, 1.8f * rate, 0.8f * rate),
				0, 12, 9, 4))
			{
				SetGameState(GS_TITLE);
			}
			
			DrawTexture(new Rect(half_width, 0.0f * half_height, half_width, 0.33f * half_width),
				6, 10, 6, 2, 0.0f);
			
			float font_size = 0.32f * half_width * 0.5f;
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUI.skin.label.fontSize = (int)font_size;
			GUI.contentColor = Color.white;
			GUI.Label(new Rect(half_width + 0.12f * half_width, 0.09f * half_width, half_width, font_size),
				string.Empty + (int)real_time);
			break;
		}
		}
		
		if (ShowImageButton(new Rect(Screen.width - 0.2f * half_width, real_screen_height - 0.2f * half_width, 0.2f * half_width, 0.2f * half_width),
			14 - (music_on ? 2 : 0), 4, 2, 2))
		{
			music_on = !music_on;
			audio.volume = (music_on ? 1.0f : 0.0f);
		}
	}
	
	void Start()
	{
		InitializeAdMob();
		
		music_on = true;
		real_screen_height = Screen.height;
		SetGameState(GS_TITLE);
	}
	
	void Update()
	{
		if (Input.GetKey(KeyCode.Escape))
		{
			Application.Quit();
		}
		
		switch (game_state)
		{
		case GS_TITLE:
			break;
		case GS_GAMEPLAY:
		{
			time -= Time.deltaTime;
			time_indent += Time.deltaTime;
			if (time <= 0.0f)
			{
				// The rest of this frame still runs after game over is set, so one more spawn and
				// touch pass can occur.
				SetGameState(GS_GAMEOVER);
			}
			real_time += Time.deltaTime;
			
			if (time_indent > time_to_generating)
			{
				time_indent = 0.0f;
				GameObject obj;
				// Easy mode spawns only fruit; otherwise Random.Range(0, 2) returns 0 or 1, a 50%
				// chance.
				if (easy_game || Random.Range(0, 2) == 0)
				{
					obj = Instantiate(Fruits[Random.Range(0, Fruits.Length)]) as GameObject;
				}
				else
				{
					obj = Instantiate(Bads[Random.Range(0, Bads.Length)]) as GameObject;
				}
				float pos_x = Random.Range(-10.0f, 10.0f);
				obj.transform.position = new Vector3(pos_x, -2.0f, 0.0f);
				obj.rigidbody.AddTorque(250.0f * Random.onUnitSphere);
				// The sideways force pushes toward the centre: pos_x=5 gives -100.
				obj.rigidbody.AddForce(-20.0f * pos_x, 800.0f, 0.0f);
			}
			
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch t = Input.GetTouch(i);
				if (t.phase == TouchPhase.Began)
				{
					Ray ray = Camera.main.ScreenPointToRay(t.position);
					RaycastHit hit;
					if (Physics.Raycast(ray, out hit))
					{
						GameObject obj = hit.rigidbody.gameObject;
						if (obj.tag == "Fruit")
						{
							// Fruit adds 2 seconds, or 4 in easy mode; a bad object takes 5.
							time += 2.0f + (easy_game ? 2.0f : 0.0f);
							AudioSource.PlayClipAtPoint(GoodClip, Vector3.zero);
							Destroy(obj);
						}
						else if (obj.tag == "Bad")
						{
							time -= 5.0f;
							AudioSource.PlayClipAtPoint(BadClip, Vector3.zero);
							Destroy(obj);
						}
					}
				}
			}
			break;
		}
		}
	}
	
	private void InitializeAdMob()
	{
		// Subscribing before RequestAd means the load event is not missed.
		AdMobPlugin.AdLoaded += HandleAdLoaded;
		
		admob = GetComponent<AdMobPlugin>();
		admob.CreateBanner(
			AD_UNIT_ID,
			AdMobPlugin.AdSize.BANNER,
			false,
			INTERSTITIAL_ID, false);
		admob.RequestAd();
	}
	
	void  HandleAdLoaded ()
	{
		// Reserves 50 pixels per 320 of screen width for the banner: a 640-wide screen loses 100
		// pixels.
		real_screen_height = Screen.height - 50.0f * (Screen.width / 320.0f);
		admob.ShowBanner();
	}
}
