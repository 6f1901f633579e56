/*
 * Sequences the closing cutscene by stepping a counter through timed stages. Each stage starts a
 * countdown and triggers the handler components on the same object. Update advances to the next
 * stage when that countdown elapses. After the five timed stages, 3 + 3 + 3 + 5 + 22 = 36 s, stage
 * 6 shows the ending panel and leaves the timer null, so no further stages run.
 */
using UnityEngine;
using ClosingAnims;

public class MainAnimHandler : MonoBehaviour
{
	public SFXManager sfxManager;

	public EndingPanel endingPanel;

	private TileAnimHandler tileHandler;
	private DiggerAnimHandler diggerHandler;
	private BoulderHandler boulderHandler;
	private HeadAnimHandler headHandler;
	private RayAnimHandler rayHandler;
	
	public const float SEQ1 = 3f;
	public const float SEQ2 = 3f;
	public const float SEQ3 = 3f;
	public const float SEQ4 = 5f;
	public const float SEQ5 = 22f;

	private CountdownTimer seqTimer;

	private int count;

	void Awake ()
	{
		// Sound volume comes from the saved SfxVolume integer when one exists, and is set to MED
		// otherwise.
		sfxManager.ParseAudioList("SFX/SFXList");

		if(PlayerPrefs.HasKey("SfxVolume"))
			sfxManager.Volume = (VolumeLevel)PlayerPrefs.GetInt("SfxVolume");
		else
			sfxManager.Volume = VolumeLevel.MED;
		
		this.tileHandler = GetComponent<TileAnimHandler>();
		this.diggerHandler = GetComponent<DiggerAnimHandler>();
		this.boulderHandler = GetComponent<BoulderHandler>();
		this.headHandler = GetComponent<HeadAnimHandler>();
		this.rayHandler = GetComponent<RayAnimHandler>();

		this.count = 1;
		// The first stage starts straight from Awake; every later stage is started from Update.
		ExecuteSequence();
	}

	void OnLevelWasLoaded (int index)
	{
		GameManager gm = GameObject.FindObjectOfType<GameManager>();

		// Any GameManager present when a level loads is destroyed along with its whole GameObject.
		if(gm != null)
			Destroy(gm.gameObject);
	}

	public void ExecuteSequence ()
	{
		switch(this.count)
		{
		case 1:
			this.seqTimer = new CountdownTimer(SEQ1, false);
			this.tileHandler.StartAnim();
			break;
		case 2:
			this.seqTimer = new CountdownTimer(SEQ2, false);
			LookSequence();
			break;
		case 3:
			this.seqTimer = new CountdownTimer(SEQ3, false);
			RunSequence();
			break;
		case 4:
			this.seqTimer = new CountdownTimer(SEQ4, false);
			HeadSequence();
			break;
		case 5:
			this.seqTimer = new CountdownTimer(SEQ5, false);
			DialogueSequence();
			break;
		case 6:
			this.seqTimer = null;
			endingPanel.Display();
			break;
		default:
			// Any count past 6 just clears the timer, which halts Update's stepping.
			this.seqTimer = null;
			break;
		}
	}

	public void LookSequence ()
	{
		// Pausing the scroll while the digger stops keeps it from sliding along the moving ground.
		this.tileHandler.PauseAnim();
		StartCoroutine(this.diggerHandler.LookAtBoulder());
	}

	public void RunSequence ()
	{
		this.tileHandler.ResumeAnim();
		this.boulderHandler.StartAnim();
		this.diggerHandler.ResumeWalking();
	}
	public void HeadSequence ()
	{
		StartCoroutine(this.headHandler.StartAnim());
		StartCoroutine(this.boulderHandler.Fall());
	}

	public void DialogueSequence ()
	{
		this.tileHandler.PauseAnim();
		this.diggerHandler.Lookup();
		StartCoroutine(this.tileHandler.BrigthenTiles());
		StartCoroutine(this.headHandler.StartDialogue());
		StartCoroutine(this.rayHandler.StartAnim());
	}

	void Update ()
	{
		// Nothing happens once the timer is null after stage 6.
		if(this.seqTimer != null)
		{
			this.seqTimer.Update();

			if(this.seqTimer.HasElapsed())
			{
				this.count++;
				ExecuteSequence();
			}
		}
	}
}
