/*
 * Sets up one coin-store carousel item from a PurchaseOffer and, when selected, hands that offer
 * to PurchaseManager.InitPurchase. Init first applies shared defaults: background colour,
 * localised texts, a red ribbon and the medium coin sprite on the button. A switch on PurchaseType
 * then overrides colours, icon and texts for each kind of offer. Last, offers that keep coins show
 * CoinReward as the button text, with the coin icon placed to its left. Init must run before
 * Select, because Select reads the offer that Init stores.
 */
using UnityEngine;

public class CoinCarouselItem : CarouselItem {

    public TextMesh Title;
    public TextMesh Description;
    public TextMesh WhatUserPays;

    public GameObject ButtonIcon;
    public GameObject OfferIcon;
    public GameObject ButtonCoins;

    public GameObject Ribbon;

    /// <summary>
    /// Assigned only in Init and read by Select, so selecting an item before Init passes a null
    /// offer.
    /// </summary>
    private PurchaseManager.PurchaseOffer m_offer;

    /// <summary>
    /// Character cap handed to SplitLine, used only for the coin purchase and endless descriptions.
    /// </summary>
    int DESCRIPTION_LENGTH_THRESHOLD = 32;

    public override void Init(object data) {
        base.Init(data);

        AnimateShine = true;

        Background.GetComponent<SpriteRenderer>().color = ThemeManager.GetInstance().AlternativeColors[0];

        // A direct cast, so data must be a PurchaseOffer.
        m_offer = (PurchaseManager.PurchaseOffer)data;

        Title.text = m_offer.Title.L();
        Description.text = m_offer.Label.L();
        WhatUserPays.text = m_offer.WhatUserPays.L();
        // Default red ribbon; the Facebook and video cases replace it and also recolour the
        // button.
        Ribbon.GetComponent<SpriteRenderer>().color = new Color(1.00f, 0.30f, 0.30f);
        // Translate coin button appropriately inside priceEssay
        var icon = ButtonCoins.GetComponent<SpriteRenderer>().sprite;
        // The new sprite keeps the old sprite's rect, so the coin texture must be at least that
        // large.
        icon = Sprite.Create(PurchaseManager.GetInstance().GetCoinTexture(CoinSize.Medium), icon.rect, 0.5f * Vector2.one);
        ButtonCoins.GetComponent<SpriteRenderer>().sprite = icon;

        // Half the icon width, measured after the sprite swap; the endless shift and the coin
        // placement below both use it.
        var coinsWidth = ButtonCoins.GetComponent<SpriteRenderer>().bounds.size.x * 0.5f;
        var textWidth = 0.0f;
        // Cleared for invite and endless offers so the coin label does not overwrite the Text they
        // set themselves.
        var hasCoins = true;

        switch (m_offer.PurchaseType) {
            case PurchaseManager.PurchaseType.FACEBOOK_CONNECT:
                // Switch sections share one scope, so the later cases reuse these two locals by
                // assignment instead of declaring them again.
                var buttonRenderer = Button.GetComponent<SpriteRenderer>();
                var ribbonColor = new Color(0.10f, 0.30f, 0.80f, 1.00f);
                this.Ribbon.GetComponent<SpriteRenderer>().color = buttonRenderer.color = ribbonColor;
                // Brings the button icon 4 units forward in z for Facebook offers.
                this.ButtonIcon.transform.localPosition += new Vector3(0, 0, -4.0f);
                OfferIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("purchase/connect");
                break;
            case PurchaseManager.PurchaseType.FACEBOOK_INVITE:
                buttonRenderer = Button.GetComponent<SpriteRenderer>();
                ribbonColor = new Color(0.10f, 0.30f, 0.80f, 1.00f);
                this.Ribbon.GetComponent<SpriteRenderer>().color = buttonRenderer.color = ribbonColor;
                this.ButtonIcon.transform.localPosition += new Vector3(0, 0, -4.0f);
                OfferIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("purchase/invite");
                hasCoins = false;
                // Replaces the button text because hasCoins is false, so the coin reward is never
                // written for invites.
                Text.text = "TXT_FB_ASK".L();
                break;
            case PurchaseManager.PurchaseType.VIDEO_ADCOLONY:
                // AdColony is configured on each Init with the offer Id as the zone.
                AdColony.Configure("2.0", "ADCOLONY_APP_ID", m_offer.Id);
                buttonRenderer = Button.GetComponent<SpriteRenderer>();
                ribbonColor = new Color(0.30f, 0.70f, 0.80f, 1.00f);
                this.Ribbon.GetComponent<SpriteRenderer>().color = buttonRenderer.color = ribbonColor;
                OfferIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("purchase/video");
                break;
            case PurchaseManager.PurchaseType.COIN_PURCHASE:
                // Coin purchases show Title, Label and Price as they are, without localisation.
                Title.text = m_offer.Title;
                Description.text = m_offer.Label;

                // Splitting happens after the raw Label is assigned, so line breaks are based on
                // the unlocalised text.
                Description.text = this.SplitLine(Description.text, DESCRIPTION_LENGTH_THRESHOLD);

                WhatUserPays.text = m_offer.Price;
                // Unknown SKUs keep the icon from the prefab.
                switch (m_offer.Sku) {
                    case "swipeycircle.coinpacka":
                        OfferIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("purchase/coin_few");
                        break;
                    case "swipeycircle.coinpackb":
                        OfferIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("purchase/coin_some");
                        break;
                    case "swipeycircle.coinpackc":
                        OfferIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("purchase/coin_more");
                        break;
                    case "swipeycircle.coinpackd":
                        OfferIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("purchase/coin_overload");
                        break;
                }
                break;
            case PurchaseManager.PurchaseType.ENDLESS:
                hasCoins = false;
                Title.text = "TXT_ENDLESS".L();
                Description.text = this.SplitLine("TXT_ENDLESS_DESCRIPTION".L(), DESCRIPTION_LENGTH_THRESHOLD);
                WhatUserPays.text = "TXT_JUSTPLAY".L();
                Text.text = "PLAY".L();
                // Endless has no coin icon, so the text moves left by half the icon width to fill
                // the gap.
                Text.transform.position = Text.transform.position - new Vector3(coinsWidth * 0.5f, 0, 0);
                OfferIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("purchase/endless");
                break;
            default:
                // Any other purchase type gets the generic coin icon and keeps the localised texts
                // set above.
                OfferIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("purchase/coin");
                break;
        }

        // The coin reward text is set before it is measured, so the icon is placed to the left of
        // the final text width.
        if (hasCoins) {
            Text.text = string.Empty + m_offer.CoinReward;
            // Example: if the text is 0.8 wide (textWidth 0.4) and coinsWidth is 0.3, the icon
            // centre sits 0.7 left of the text centre, so their edges just touch.
            textWidth = Text.renderer.bounds.size.x * 0.5f;
            this.ButtonCoins.transform.position = this.Text.transform.position + new Vector3(-textWidth - coinsWidth, 0, 0);
        }
    }

    public override void Select() {
        base.Select();
        // Every purchase type, including Facebook, video and endless, is handed to the same call,
        // which decides how to act on it.
        PurchaseManager.GetInstance().InitPurchase(m_offer);
    }
}
