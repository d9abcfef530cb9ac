/*
 * Fills one carousel card from a Theme and handles selecting it. Init sets the texts, thumbnails,
 * colours and button label depending on whether the theme is current, owned, free or priced.
 * Selecting an unowned theme opens a confirmation popup whose YES runs BuyThis; selecting an owned
 * theme applies it directly. ApplyTheme turns off the card and screen input and shows a spinner.
 * ThemeApplied, passed to SelectTheme as its callback, restores input and reloads the theme
 * carousel.
 */
using System.IO;
using UnityEngine;

public class ThemeCarouselItem : CarouselItem
{
    public TextMesh Title;
    public TextMesh Description;
    public TextMesh WhatUserPays;
    public GameObject DummyCircleTemplate;
    public GameObject Thumbnail;
    public GameObject ThumbShot;
    public GameObject Ribbon;
    public GameObject ButtonCoins;

    private Theme m_theme;
    private static int FADE_DURATION = 100;
    private int m_nUpdateCounter;
    private SpinningLoad m_spinner;
    private float m_fAlphaIncrement = 0.05f;

    public override void Init(object data)
    {
        base.Init(data);
        m_theme = (Theme)data;
        Title.text = m_theme.Name;
        Description.text = m_theme.Description;
        WhatUserPays.text = m_theme.Tag;
        AnimateShine = true;

        float fHalfCoinsWidth = 0;
		
        Sprite spr = ButtonCoins.GetComponent<SpriteRenderer>().sprite;
		
        // Rebuilds the coin sprite from the medium coin texture, keeping the old sprite's rect and
        // using a centred pivot, so the half-width measured next matches the new image.
        spr = Sprite.Create(PurchaseManager.GetInstance().GetCoinTexture(CoinSize.Medium), spr.rect, Vector2.one * 0.5f);
		
        ButtonCoins.GetComponent<SpriteRenderer>().sprite = spr;
        fHalfCoinsWidth = ButtonCoins.GetComponent<SpriteRenderer>().bounds.size.x * 0.5f;

        if (m_theme.Thumbnail != null)
        {
            Thumbnail.GetComponent<SpriteRenderer>().sprite = m_theme.Thumbnail;
        }
        else
        {
            Thumbnail.GetComponent<SpriteRenderer>().color = ConstantManager.COLORS[1];
        }

        if (m_theme.ThumbShot != null)
        {
            ThumbShot.GetComponent<SpriteRenderer>().sprite = m_theme.ThumbShot;
        }
        else
        {
            ThumbShot.GetComponent<SpriteRenderer>().color = ConstantManager.COLORS[2];
        }

        // The current theme shows APPLIED. Its button's collider is disabled so it can't be
        // clicked, button and label are raised by 0.12, and the ribbon and price tag are hidden.
        if (m_theme.Id == ThemeManager.GetInstance().Id)
        {
            NoShineForMe = true;
            Text.text = "APPLIED";
            Button.collider2D.enabled = false;
            Button.transform.position = new Vector3(Button.transform.position.x, Button.transform.position.y + 0.12f, 3f);
            Text.transform.position = new Vector3(Text.transform.position.x, Text.transform.position.y + 0.12f, Text.transform.position.z);
            Ribbon.GetComponent<SpriteRenderer>().enabled = false;
            WhatUserPays.GetComponent<MeshRenderer>().enabled = false;

            SpriteRenderer bg = Background.GetComponent<SpriteRenderer>();
            Color clr = ThemeManager.GetInstance().Colors[0];
				
            Button.GetComponent<SpriteRenderer>().color = clr;
            bg.color = clr;
        }
        else
        {
            // Owned or free themes use alternative colour 4 and the theme's alternative
            // background; priced, unowned themes use alternative colour 3 and the theme's main
            // colour.
            if (m_theme.Bought || m_theme.Price == 0)
            {
                SpriteRenderer buttonSprite = Button.GetComponent<SpriteRenderer>();
                Color clr = ThemeManager.GetInstance().AlternativeColors[4];
					
                Ribbon.GetComponent<SpriteRenderer>().color = clr;
                buttonSprite.color = clr;
                Background.GetComponent<SpriteRenderer>().color = m_theme.AlternativeColors[0];
            }
            else
            {
                SpriteRenderer buttonSprite = Button.GetComponent<SpriteRenderer>();
				
                Color clr = ThemeManager.GetInstance().AlternativeColors[3];
                Ribbon.GetComponent<SpriteRenderer>().color = clr;
					
                buttonSprite.color = clr;
					
                Background.GetComponent<SpriteRenderer>().color = m_theme.Colors[0];
            }
            Text.text = m_theme.Bought ? "APPLY" : m_theme.Price == 0 ? "FREE" : "" + m_theme.Price;

            if (m_theme.Price > 0 && !m_theme.Bought)
            {
                // Moves the coin icon left of the price text by half the text width plus half the
                // coin width.
                float fWidth = Text.renderer.bounds.size.x * 0.5f;
                ButtonCoins.transform.position = Text.transform.position + new Vector3(-fWidth - fHalfCoinsWidth, 0f, 0f);
            }
        }

        if (!m_theme.Bought && m_theme.NewTheme)
        {
            // Only new, unowned themes move their sticker to z -2.
            Sticker.transform.position = new Vector3(Sticker.transform.position.x, Sticker.transform.position.y, -2f);
        }
    }

    private void FadeThumbs()
    {
        Color clr = ThumbShot.GetComponent<SpriteRenderer>().color;
	
        // When the counter hits 0, the fade reverses and the counter restarts at 100 frames. At
        // 0.05 per frame, alpha goes from 1 to 0 in 20 frames and then stays clamped for the other
        // 80.
        if (m_nUpdateCounter > 0)
        {
            ThumbShot.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, Mathf.Clamp01(clr.a + m_fAlphaIncrement));
            m_nUpdateCounter--;
        }
        else
        {
            m_fAlphaIncrement *= -1f;
            m_nUpdateCounter = FADE_DURATION;
        }
    }

    public override void Update()
    {
        base.Update();
        // Only the selected card pulses its screenshot.
        if (Selected)
        {
            FadeThumbs();
        }
    }

    public override void Select()
    {
        base.Select();
        if (!m_theme.Bought)
        {
            // Either check may show its own popup; the confirmation opens only when both pass.
            if (Util.CheckConnectionWithPopup() && UserManager.CheckCanBuyWithPopup(m_theme.Price))
            {
                // A priced theme gets a buy popup and a free one an apply popup. YES on either
                // runs BuyThis, which also calls Buy with a price of 0.
                if (m_theme.Price > 0)
                {
                    PopupManager.Show("TXT_TITLE_POPUP_BUY_THEME", new object[] {
                        "THEM",
                        "$c|" + m_theme.Price,
                        "TXT_POPUP_CONFIRM_BUY"
                    }, new string[] { "NO", "YES" }, new PopupManager.PopupCallback[] { null, delegate() { BuyThis(); } }, 1, PopupManager.PopupType.IMAGE_AND_PRICE);
                }
                else
                {
                    PopupManager.Show("TXT_TITLE_POPUP_APPLY_THEME", new object[] {
                        "RARR",
                        "THEM",
                        "TXT_POPUP_CONFIRM_APPLY"
                    }, new string[] { "NO", "YES" }, new PopupManager.PopupCallback[] { null, delegate() { BuyThis(); } }, 1, PopupManager.PopupType.IMAGES_AND_TEXT);
                }
            }
        }
        else
        {
            ApplyTheme();
        }
    }

    public void BuyThis()
    {
        UserManager.Buy(m_theme.Price);
        // THEME_BOUGHT only counts paid themes; the end screen's theme offer stops once it is
        // above 0.
        if (m_theme.Price > 0)
            AchievementManager.GetInstance().Track("THEME_BOUGHT", 1, AchievementManager.TargetType.Increment);
        // Ownership is stored in PlayerPrefs under THEME_ plus the id and set on the Theme before
        // it is applied.
        PlayerPrefs.SetInt("THEME_" + m_theme.Id, 1);
        m_theme.Bought = true;
        ApplyTheme();
        TrackingManager.GetInstance().Track(TrackingManager.TrackingType.Theme, new string[] { "Unlocked", m_theme.Id });
    }

    public void ApplyTheme()
    {
        ThemeManager.GetInstance().SelectTheme(m_theme.Id, ThemeApplied);
        UserManager.PublishTheme(m_theme.Id, this);
        // Only one spinner is created, even if ApplyTheme runs again before ThemeApplied.
        if (m_spinner ==  null)
        {
            m_spinner = (Instantiate(ScreenManager.GetInstance().GetSpinnerTemplate()) as GameObject).GetComponent<SpinningLoad>();
            m_spinner.Init(string.Empty, 0);
        }
        // Turning off the card stops its Update, so the fade pauses while the theme is being
        // applied.
        enabled = false;
        ScreenManager.GetInstance().SetInputEnabled(false);
    }

    public void ThemeApplied()
    {
        // DestroyImmediate removes the spinner in this frame, before the carousel is reloaded.
        if (m_spinner != null && m_spinner.gameObject != null)
        {
            DestroyImmediate(m_spinner.gameObject);
            m_spinner = null;
        }
        enabled = true;
        ScreenManager.GetInstance().SetInputEnabled(true);
        AchievementManager.GetInstance().Track("THEME_CHANGE", 1, AchievementManager.TargetType.Increment);
        ScreenManager.GetInstance().Go("ThemeCarousel");
    }
}
