/*
 * A decoration that copies gradient settings and a grey brightness from a reference sprite, and
 * can be hidden and brought back.
 */
using UnityEngine;

public class StrataDeco : MonoBehaviour
{
	public bool destructible;
	public bool adaptGradient;
	public bool destroyed;
	
	private tk2dSprite sprite;
	private SpriteShimmer shimmer;
	
	private void Awake()
	{
		shimmer = GetComponent<SpriteShimmer>();
	}
	
	public void CopyColorProperties(tk2dSprite refSprite, float lightPercentage)
	{
		// The sprite is looked up on first use and then cached.
		if (sprite == null)
		{
			sprite = GetComponent<tk2dSprite>();
		}
		
		if (shimmer)
		{
			shimmer.Reset();
		}
		sprite.GradientMode = refSprite.GradientMode;
		sprite.Vertical = refSprite.Vertical;
		sprite.SourceValue = refSprite.SourceValue;
		sprite.DestValue = refSprite.DestValue;
		sprite.color = new Color(lightPercentage, lightPercentage, lightPercentage, 1.0f);
	}
	
	public void DestroyDeco()
	{
		// An object named SpawnDeco is never hidden or flagged as destroyed.
		if (gameObject.name != "SpawnDeco")
		{
			gameObject.SetActive(false);
			destroyed = true;
		}
	}
	
	public void ReviveDeco()
	{
		gameObject.SetActive(true);
		destroyed = false;
	}
}
