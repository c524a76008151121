/*
 * Picks a power-up type from the GameObject's name, looks up that type in the selected level's
 * static boost list, and sets up the price label, currency icon and button sprite from it. Awake
 * must cache the BaseButton before Start uses it. Each call to switchTickBuying flips the bought
 * flag, the sprite suffix and the level's bought-boosts list together, so the three stay in step.
 */
using UnityEngine;
using System.Linq;

public class BoostBtn : MonoBehaviour
{

	public UILabel price;
	public UISprite  sprite_currency;
	
	private BaseButton btn;
	private bool _buyed;
	private BoostInfo.Type        _curBoostType;
	private BoostInfo             _curBoostInfo;
	
	public bool boostBuyed {
		get {
			return _buyed;
		}
	}
	
	public BoostInfo boostInfo {
		get{
			return _curBoostInfo;
		}
	}
	
	public BoostInfo.Type boostType {
		get{
			return _curBoostType;
		}
	}

	void Awake()
	{
		btn = GetComponent<BaseButton>();
	}

	void Start()
	{
		_buyed = false;
		
		// Only the names boost_1, boost_2 and boost_3 are recognised; any other name returns
		// early, leaving the info null and skipping InitBoostBtn.
		if (btn.name == "boost_1") {
			_curBoostType = BoostInfo.Type.B_LONG_LINE;
		} else if (btn.name == "boost_2") {
			_curBoostType = BoostInfo.Type.B_DOUBLE_SCORE;
		} else if (btn.name == "boost_3") {
			_curBoostType = BoostInfo.Type.B_RAINBOW_BUBBLE;
		} else
			return;
		
		// FirstOrDefault gives null when the level has no boost of this type, and InitBoostBtn
		// then shows the locked state.
		_curBoostInfo = GlobalDataKeeper.runtime.selectedLevel.staticInfo.boosts.FirstOrDefault(a => a.type == _curBoostType);
		
		InitBoostBtn();
	}

	void InitBoostBtn()
	{
		// The three name blocks do the same setup, and any currency other than Bananas shows the
		// pearl icon.
		if (transform.name == "boost_1") {
			if (_curBoostInfo != null) {
				switch (_curBoostInfo.currency) {
				case BoostInfo.CurrencyType.Bananas:
					sprite_currency.spriteName = "banan";
					break;
				default:
					sprite_currency.spriteName = "pearl";
					break;
				}
				
				sprite_currency.MakePixelPerfect();
				
				// A label whose text is already "free" keeps that text, and the boost starts
				// bought through switchTickBuying.
				if (price.text != "free") {
					price.text = _curBoostInfo.price.ToString();
				} else {
					switchTickBuying();
				}
				
			} else {
				btn.setSprite("locked");
				price.enabled = false;
				btn.enabled = false;
				sprite_currency.enabled = false;
			}
		}
		
		if (transform.name == "boost_2") {
			if (_curBoostInfo != null) {
				switch (_curBoostInfo.currency) {
				case BoostInfo.CurrencyType.Bananas:
					sprite_currency.spriteName = "banan";
					break;
				default:
					sprite_currency.spriteName = "pearl";
					break;
				}
				
				sprite_currency.MakePixelPerfect();
				
				if (price.text != "free") {
					price.text = _curBoostInfo.price.ToString();
				} else {
					switchTickBuying();
				}
				
			} else {
				btn.setSprite("locked");
				price.enabled = false;
				btn.enabled = false;
				sprite_currency.enabled = false;
			}
		}
		
		if (transform.name == "boost_3") {
			if (_curBoostInfo != null) {
				switch (_curBoostInfo.currency) {
				case BoostInfo.CurrencyType.Bananas:
					sprite_currency.spriteName = "banan";
					break;
				default:
					sprite_currency.spriteName = "pearl";
					break;
				}
				
				sprite_currency.MakePixelPerfect();
				
				if (price.text != "free") {
					price.text = _curBoostInfo.price.ToString();
				} else {
					switchTickBuying();
				}				
			} else {
				btn.setSprite("locked");
				price.enabled = false;
				btn.enabled = false;
				sprite_currency.enabled = false;
			}
		}
	}

	public void switchTickBuying()
	{
		// Appending and then stripping the suffix means two calls in a row restore the sprite
		// name, e.g. "boost" to "boost-bought" and back.
		_buyed = !_buyed;
		if (_buyed) {
			btn.setSprite(btn.sprite.spriteName + "-bought");
			GlobalDataKeeper.runtime.selectedLevel.buyedBoosts.Add(_curBoostInfo);
		} else {
			btn.setSprite(btn.sprite.spriteName.Replace("-bought",string.Empty));
			GlobalDataKeeper.runtime.selectedLevel.buyedBoosts.Remove(_curBoostInfo);	
		}
	}
}
