/*
 * Themes a frame of six border sprites once, on Awake, from the number of the level currently
 * selected in GlobalDataKeeper. Levels come in bands of ten, and each band picks one theme
 * routine. That routine points every piece at the band's atlas, then sets each piece's sprite
 * name, fill type, pivot, rotation and anchor side. The right-hand pieces often reuse the
 * left-hand art turned 180 degrees about Y. Side strips are stretched vertically by a ratio taken
 * from UIRootScale. Each routine leaves the top corner pieces active or inactive as its theme
 * needs.
 */
using UnityEngine;

public class BorderControll : MonoBehaviour 
{
	/// <summary>
	/// One atlas per theme; each theme routine assigns a single one of these to all six sprites.
	/// </summary>
	public UIAtlas atlas_borders_cave;
	public UIAtlas atlas_borders_forest;
	public UIAtlas atlas_borders_ice;
	public UIAtlas atlas_borders_water;
	public UIAtlas atlas_borders_mystical;
	
	/// <summary>
	/// The four corner pieces; of these, only the two top corners are fetched for a UIAnchor, so
	/// those two must carry one.
	/// </summary>
	public UISprite border_LeftTop;
	public UISprite border_RightTop;
	public UISprite border_RightBottom;
	public UISprite border_LeftBottom;	
	/// <summary>
	/// Vertical side strips; both must carry a UIAnchor, since every theme changes its side.
	/// </summary>
	public UISprite border_Left;
	public UISprite border_Right;

	void Awake () 
	{
		// Runs in Awake so the frame is themed before the first rendered frame.
		handleBorders ();
	}

	void handleBorders ()
	{
		// Bands: 1–10 forest, 11–20 cave, 21–30 ice, 31–40 water, 41–50 mystical; e.g. level 23
		// gives ice. Any number outside 1–50, such as 0 or 51, matches no branch, so the sprites
		// keep whatever the scene set.
		int currentLevel = GlobalDataKeeper.runtime.selectedLevel.num;
	
		if (currentLevel >= 1 && currentLevel <= 10)
		{
			borderForest();
		}
		else if (currentLevel >= 11 && currentLevel <= 20)
		{
			borderCave();
		}
		else if (currentLevel >= 21 && currentLevel <= 30)
		{
			borderIce();
		}		
		else if (currentLevel >= 31 && currentLevel <= 40)
		{
			borderWater();
		}
		else if (currentLevel >= 41 && currentLevel <= 50)
		{
			borderMystical();
		}
	}


	/// <summary>
	/// Water is the only theme that centres the side strips vertically: pivot Left with anchor
	/// sides Left and Right, rather than the top-aligned pivots and anchors of the others.
	/// </summary>
	void borderWater ()
	{
		// Chained assignment gives all six sprites the same atlas before any sprite name is set.
		border_LeftTop.atlas  = 	border_RightTop.atlas  = border_RightBottom.atlas = border_LeftBottom.atlas = border_Left.atlas = border_Right.atlas = atlas_borders_water;
			
		border_Left.spriteName = "Border";
		border_Left.type = UIBasicSprite.Type.Simple;
		// MakePixelPerfect runs while the type is still Simple, so the strip takes the sprite's
		// own size before it turns Filled.
		border_Left.MakePixelPerfect();
		border_Left.type = UIBasicSprite.Type.Filled;
		border_Left.pivot = UIWidget.Pivot.Left;
		border_Left.MakePixelPerfect();
		// Height is 1536 times originalScaleY over scaleY: equal scales give 1536, and a scaleY
		// twice originalScaleY gives 768. The x scale is kept.
		border_Left.transform.localScale = new Vector3(border_Left.transform.localScale.x, 1536f * UIRootScale.originalScaleY / UIRootScale.scaleY, 1);
		
		border_Left.GetComponent<UIAnchor>().side = UIAnchor.Side.Left;
		
		
		border_Right.spriteName = "Border";
		border_Right.type = UIBasicSprite.Type.Simple;
		border_Right.MakePixelPerfect();
		// Turning the strip 180 degrees about Y mirrors the left strip's art for the right edge,
		// so both strips use the one sprite named "Border".
		border_Right.transform.localRotation = Quaternion.Euler(0, 180, 0);
		border_Right.type = UIBasicSprite.Type.Filled;
		border_Right.pivot = UIWidget.Pivot.Left;
		border_Right.transform.localScale = new Vector3(border_Right.transform.localScale.x, 1536f * UIRootScale.originalScaleY / UIRootScale.scaleY, 1);
		
		border_Right.GetComponent<UIAnchor>().side = UIAnchor.Side.Right;
		
		
		// Water has separate art for each bottom corner, so neither bottom piece is turned.
		border_LeftBottom.spriteName = "BorderLeftBottom";
		border_LeftBottom.MakePixelPerfect();
		border_RightBottom.transform.localRotation = Quaternion.identity;
		border_LeftBottom.pivot = UIWidget.Pivot.BottomLeft;
		
		border_RightBottom.spriteName = "BorderRightBottom";
		border_RightBottom.MakePixelPerfect();
		border_RightBottom.transform.localRotation = Quaternion.identity;
		border_RightBottom.pivot = UIWidget.Pivot.BottomRight;
		
		
		border_LeftTop.spriteName = "BorderLeftTop";
		border_LeftTop.type = UIBasicSprite.Type.Simple;
		border_LeftTop.pivot = UIWidget.Pivot.TopLeft;
		border_LeftTop.MakePixelPerfect();
		border_LeftTop.GetComponent<UIAnchor>().side = UIAnchor.Side.TopLeft;


		border_RightTop.spriteName = "BorderRightTop";
		border_RightTop.type = UIBasicSprite.Type.Simple;
		border_RightTop.pivot = UIWidget.Pivot.TopRight;
		border_RightTop.MakePixelPerfect();
		border_RightTop.GetComponent<UIAnchor>().side = UIAnchor.Side.TopRight;
		
		// Top corners are switched on here, since the forest theme is the one that hides them.
		border_LeftTop.gameObject.SetActive(true);
		border_RightTop.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Ice uses top-aligned strips and mirrors a single bottom sprite for both bottom corners.
	/// </summary>
	void borderIce ()
	{
		border_LeftTop.atlas  = 	border_RightTop.atlas  = border_RightBottom.atlas = border_LeftBottom.atlas = border_Left.atlas = border_Right.atlas = atlas_borders_ice;

		
		// Same strip setup as water, apart from the TopLeft pivot and the anchors on the top
		// corners.
		border_Left.spriteName = "Border";
		border_Left.type = UIBasicSprite.Type.Simple;
		border_Left.MakePixelPerfect();
		border_Left.type = UIBasicSprite.Type.Filled;
		border_Left.pivot = UIWidget.Pivot.TopLeft;
		border_Left.MakePixelPerfect();
		border_Left.transform.localScale = new Vector3(border_Left.transform.localScale.x, 1536f * UIRootScale.originalScaleY / UIRootScale.scaleY, 1);
		
		border_Left.GetComponent<UIAnchor>().side = UIAnchor.Side.TopLeft;
		
		
		border_Right.spriteName = "Border";
		border_Right.type = UIBasicSprite.Type.Simple;
		border_Right.MakePixelPerfect();
		border_Right.transform.localRotation = Quaternion.Euler(0, 180, 0);
		border_Right.type = UIBasicSprite.Type.Filled;
		border_Right.pivot = UIWidget.Pivot.TopLeft;
		border_Right.transform.localScale = new Vector3(border_Right.transform.localScale.x, 1536f * UIRootScale.originalScaleY / UIRootScale.scaleY, 1);
		
		border_Right.GetComponent<UIAnchor>().side = UIAnchor.Side.TopRight;
		
		
		// The left bottom piece is the one turned 180 degrees here; with pivot BottomRight it
		// mirrors the right piece's art.
		border_LeftBottom.spriteName = "BorderBottom";
		border_LeftBottom.MakePixelPerfect();
		border_LeftBottom.transform.localRotation = Quaternion.Euler(0, 180, 0);
		border_LeftBottom.pivot = UIWidget.Pivot.BottomRight;
		
		border_RightBottom.spriteName = "BorderBottom";
		border_RightBottom.MakePixelPerfect();
		border_RightBottom.transform.localRotation = Quaternion.identity;
		border_RightBottom.pivot = UIWidget.Pivot.BottomRight;
		
		
		border_LeftTop.spriteName = "BorderLeftTop";
		border_LeftTop.type = UIBasicSprite.Type.Simple;
		border_LeftTop.pivot = UIWidget.Pivot.TopLeft;
		border_LeftTop.MakePixelPerfect();
		border_LeftTop.GetComponent<UIAnchor>().side = UIAnchor.Side.TopLeft;


		border_RightTop.spriteName = "BorderRightTop";
		border_RightTop.type = UIBasicSprite.Type.Simple;
		border_RightTop.pivot = UIWidget.Pivot.TopRight;
		border_RightTop.MakePixelPerfect();
		border_RightTop.GetComponent<UIAnchor>().side = UIAnchor.Side.TopRight;
		
		border_LeftTop.gameObject.SetActive(true);
		border_RightTop.gameObject.SetActive(true);
	}
	
	
	/// <summary>
	/// Cave matches ice apart from the bottom corners, where the right piece is the mirrored one.
	/// </summary>
	void borderCave ()
	{
		border_LeftTop.atlas = 
		border_RightTop.atlas = 
		border_RightBottom.atlas = 
		border_LeftBottom.atlas = 
		border_Left.atlas = 
		border_Right.atlas = atlas_borders_cave;
		
		
		border_Left.spriteName = "Border";
		border_Left.type = UIBasicSprite.Type.Simple;
		border_Left.MakePixelPerfect();
		border_Left.type = UIBasicSprite.Type.Filled;
		border_Left.pivot = UIWidget.Pivot.TopLeft;
		border_Left.MakePixelPerfect();
		// Same height ratio as the other themes, but this arithmetic begins with the int 1536; it
		// becomes float once it is multiplied by the UIRootScale value.
		border_Left.transform.localScale = new Vector3(border_Left.transform.localScale.x, 1536*UIRootScale.originalScaleY/UIRootScale.scaleY, 1);
		
		border_Left.GetComponent<UIAnchor>().side = UIAnchor.Side.TopLeft;
		
		border_Right.spriteName = "Border";
		border_Right.type = UIBasicSprite.Type.Simple;
		border_Right.MakePixelPerfect();
		border_Right.transform.localRotation = Quaternion.Euler(0, 180, 0);
		border_Right.type = UIBasicSprite.Type.Filled;
		border_Right.pivot = UIWidget.Pivot.TopLeft;
		border_Right.transform.localScale = new Vector3(border_Right.transform.localScale.x, 1536*UIRootScale.originalScaleY/UIRootScale.scaleY, 1);
		
		border_Right.GetComponent<UIAnchor>().side = UIAnchor.Side.TopRight;
		
		
		border_LeftBottom.spriteName = "BorderBottom";
		border_LeftBottom.MakePixelPerfect();
		border_LeftBottom.pivot = UIWidget.Pivot.BottomLeft;
		
		// The rotated right piece keeps pivot BottomLeft, the same pivot as the unturned left
		// piece.
		border_RightBottom.spriteName = "BorderBottom";
		border_RightBottom.MakePixelPerfect();
		border_RightBottom.transform.localRotation = Quaternion.Euler(0, 180, 0);
		border_RightBottom.pivot = UIWidget.Pivot.BottomLeft;
		
		
		border_LeftTop.spriteName = "BorderLeftTop";
		border_LeftTop.type = UIBasicSprite.Type.Simple;
		border_LeftTop.pivot = UIWidget.Pivot.TopLeft;
		border_LeftTop.MakePixelPerfect();
		border_LeftTop.GetComponent<UIAnchor>().side = UIAnchor.Side.TopLeft;


		border_RightTop.spriteName = "BorderRightTop";
		border_RightTop.type = UIBasicSprite.Type.Simple;
		border_RightTop.pivot = UIWidget.Pivot.TopRight;
		border_RightTop.MakePixelPerfect();
		border_RightTop.GetComponent<UIAnchor>().side = UIAnchor.Side.TopRight;
		
		border_LeftTop.gameObject.SetActive(true);
		border_RightTop.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Forest hides both top corners and draws the side strips as Sliced instead of Filled.
	/// </summary>
	void borderForest ()
	{
		border_LeftTop.atlas = 
		border_RightTop.atlas = 
		border_RightBottom.atlas = 
		border_LeftBottom.atlas = 
		border_Left.atlas = 
		border_Right.atlas = atlas_borders_forest;
		
		
		// The top corners are hidden before the strips are styled and again at the end. Either
		// call alone leaves them inactive, since nothing in between turns them back on.
		border_RightTop.gameObject.SetActive(false);
		border_LeftTop.gameObject.SetActive(false);
		
		

		border_Left.spriteName = "Border";
		border_Left.type = UIBasicSprite.Type.Simple;
		// Only one MakePixelPerfect call, made while the type is Simple; once the type is Sliced
		// the strip is only rescaled.
		border_Left.MakePixelPerfect();
		border_Left.type = UIBasicSprite.Type.Sliced;
		border_Left.pivot = UIWidget.Pivot.TopLeft;
		border_Left.transform.localScale = new Vector3(border_Left.transform.localScale.x, 1536 * UIRootScale.originalScaleY / UIRootScale.scaleY, 1);
		border_Left.GetComponent<UIAnchor>().side = UIAnchor.Side.TopLeft;
		
		border_Right.spriteName = "Border";
		border_Right.type = UIBasicSprite.Type.Simple;
		border_Right.MakePixelPerfect();
		border_Right.transform.localRotation = Quaternion.Euler(0, 180, 0);
		border_Right.type = UIBasicSprite.Type.Sliced;
		border_Right.pivot = UIWidget.Pivot.TopLeft;
		border_Right.transform.localScale = new Vector3(border_Right.transform.localScale.x, 1536 * UIRootScale.originalScaleY / UIRootScale.scaleY, 1);
		border_Right.GetComponent<UIAnchor>().side = UIAnchor.Side.TopRight;
		
		
		border_LeftBottom.spriteName = "BorderBottom";
		border_LeftBottom.MakePixelPerfect();
		border_LeftBottom.pivot = UIWidget.Pivot.BottomLeft;
		
		border_RightBottom.spriteName = "BorderBottom";
		border_RightBottom.MakePixelPerfect();
		border_RightBottom.transform.localRotation = Quaternion.Euler(0, 180, 0);
		border_RightBottom.pivot = UIWidget.Pivot.BottomLeft;
		
		border_LeftTop.gameObject.SetActive(false);
		border_RightTop.gameObject.SetActive(false);
	}

	/// <summary>
	/// Mystical is like water at the bottom but mirrors one shared top sprite for both top corners.
	/// </summary>
	void borderMystical ()
	{
		border_LeftTop.atlas = 
		border_RightTop.atlas = 
		border_RightBottom.atlas = 
		border_LeftBottom.atlas = 
		border_Left.atlas = 
		border_Right.atlas = atlas_borders_mystical;
		
		
		border_Left.spriteName = "Border";
		border_Left.type = UIBasicSprite.Type.Simple;
		border_Left.MakePixelPerfect();
		border_Left.type = UIBasicSprite.Type.Filled;
		border_Left.pivot = UIWidget.Pivot.TopLeft;
		border_Left.MakePixelPerfect();
		border_Left.transform.localScale = new Vector3(border_Left.transform.localScale.x, 1536 * UIRootScale.originalScaleY / UIRootScale.scaleY, 1);
		
		border_Left.GetComponent<UIAnchor>().side = UIAnchor.Side.TopLeft;
		
		
		border_Right.spriteName = "Border";
		border_Right.type = UIBasicSprite.Type.Simple;
		border_Right.MakePixelPerfect();
		border_Right.transform.localRotation = Quaternion.Euler(0, 180, 0);
		border_Right.type = UIBasicSprite.Type.Filled;
		border_Right.pivot = UIWidget.Pivot.TopLeft;
		border_Right.transform.localScale = new Vector3(border_Right.transform.localScale.x, 1536 * UIRootScale.originalScaleY / UIRootScale.scaleY, 1);
		
		border_Right.GetComponent<UIAnchor>().side = UIAnchor.Side.TopRight;
		
		
		border_LeftBottom.spriteName = "BorderLeftBottom";
		border_LeftBottom.MakePixelPerfect();
		border_LeftBottom.pivot = UIWidget.Pivot.BottomLeft;
		
		border_RightBottom.spriteName = "BorderRightBottom";
		border_RightBottom.MakePixelPerfect();
		border_RightBottom.transform.localRotation = Quaternion.identity;
		border_RightBottom.pivot = UIWidget.Pivot.BottomRight;
		
		
		// Both top corners share the sprite name "BordeTop"; the right one is turned 180 degrees
		// with pivot TopLeft so its art reads as a mirror of the left.
		border_LeftTop.spriteName = "BordeTop";
		border_LeftTop.type = UIBasicSprite.Type.Simple;
		border_LeftTop.pivot = UIWidget.Pivot.TopLeft;
		border_LeftTop.MakePixelPerfect();
		border_LeftTop.GetComponent<UIAnchor>().side = UIAnchor.Side.TopLeft;


		border_RightTop.spriteName = "BordeTop";
		border_RightTop.type = UIBasicSprite.Type.Simple;
		border_RightTop.pivot = UIWidget.Pivot.TopLeft;
		border_RightTop.transform.localRotation = Quaternion.Euler(0, 180, 0);
		border_RightTop.MakePixelPerfect();
		border_RightTop.GetComponent<UIAnchor>().side = UIAnchor.Side.TopRight;
		
		border_LeftTop.gameObject.SetActive(true);
		border_RightTop.gameObject.SetActive(true);
	}

}
