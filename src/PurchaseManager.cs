/*
 * Holds the game's store offers and routes them through purchase and reward. InitPurchaseOffers
 * turns a static offer table into a dictionary keyed by SKU, and coin packs take their price,
 * title and description from SmartIAP. InitPurchase starts the flow for an offer by its type: a
 * store purchase, a Facebook action, a rewarded video or a switch to endless play.
 * CompletePurchaseOffer, called with an SKU or an offer, credits coins for coin and video offers
 * and publishes the new total. GetOffers and CompletePurchaseOffer need the dictionary to have
 * been built first.
 */
using UnityEngine;

using System.Collections.Generic;

public class PurchaseManager : MonoBehaviour
{
    public const string ADCOLONY_APPID      = "ADCOLONY_APP_ID";
    public const string ADCOLONY_APPVER     = "2.0";
    public const string ADCOLONY_ZONEID     = "ADCOLONY_ZONE_ID";

    public const string SKU_A_COINPACK = "swipeycircle.coinpacka";
    public const string SKU_B_COINPACK = "swipeycircle.coinpackb";
    public const string SKU_C_COINPACK = "swipeycircle.coinpackc";
    public const string SKU_D_COINPACK = "swipeycircle.coinpackd";
    public const string DEBUG_COINPACK = "swipeycircle.debugpack";
    public const string SKU_FB_CONNECT = "swipeycircle.fbconnect";  
    public const string SKU_FB_INVITE = "swipeycircle.fbinvite";
    public const string SKU_AD_ADCOLONY = "swipeycircle.adcolony";
    
    /// <summary>
    /// Selects how InitPurchase starts an offer and how CompletePurchaseOffer rewards it.
    /// </summary>
    public enum PurchaseType {
        FACEBOOK_CONNECT,
        FACEBOOK_INVITE,
        IAP_PURCHASE,
        VIDEO_ADCOLONY,
        COIN_PURCHASE,
        ENDLESS
    };
    
    /// <summary>
    /// Shared static instances: InitPurchaseOffers writes store prices and titles into these same
    /// objects, so the values persist across calls. Each SKU must be unique because it becomes the
    /// dictionary key; the endless entry uses an empty SKU.
    /// </summary>
    private static PurchaseOffer[] PURCHASE_OFFERS = new PurchaseOffer[] {
        new PurchaseOffer(PurchaseType.FACEBOOK_CONNECT, "TXT_PURCHASE_FBCOINS", SKU_FB_CONNECT, "TXT_PURCHASE_FBCOINS_DESCRIPTION", 3000, "TXT_FB_CONNECTCALLOUT"),
        new PurchaseOffer(PurchaseType.VIDEO_ADCOLONY, "TXT_PURCHASE_VIDEO", SKU_AD_ADCOLONY, "TXT_PURCHASE_VIDEO_DESCRIPTION", ConstantManager.VIDEO_AD_REWARD, ADCOLONY_ZONEID, "TXT_AD_WATCH" ),
        new PurchaseOffer(PurchaseType.FACEBOOK_INVITE, "TXT_PURCHASE_FBINVITE", SKU_FB_INVITE, "TXT_PURCHASE_FBINVITE_DESCRIPTION", 10, "TXT_FB_INVITECALLOUT"), 
        new PurchaseOffer(PurchaseType.COIN_PURCHASE, "TXT_PURCHASE_COINS", SKU_A_COINPACK, string.Empty, 3000, "price" ),
        new PurchaseOffer(PurchaseType.COIN_PURCHASE, "TXT_PURCHASE_COINS", SKU_B_COINPACK, string.Empty, 10000, "price"),
        new PurchaseOffer(PurchaseType.COIN_PURCHASE, "TXT_PURCHASE_COINS", SKU_C_COINPACK, string.Empty, 30000, "price"),
        new PurchaseOffer(PurchaseType.COIN_PURCHASE, "TXT_PURCHASE_COINS", SKU_D_COINPACK, string.Empty, 90000, "price"),
        new PurchaseOffer(PurchaseType.ENDLESS, "TXT_ENDLESS", string.Empty, string.Empty)
    };

    private static PurchaseManager instance = null;
    public static PurchaseManager GetInstance() {
        return instance;
    }
    
    public Texture2D s_texSmallCoin;
    public Texture2D s_texMediumCoin;
    public Texture2D s_texLargeCoin;
    
    private Texture2D[] m_arrCoinTextures;
    private Dictionary<string, PurchaseOffer> m_arrOffers;
    
    
    /// <summary>
    /// Keeps the first instance as the persistent singleton. The coin texture array is built here,
    /// so GetCoinTexture works before Start.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad( this );
        }
        else
        {
            DestroyImmediate( this );
        }

        // GetCoinTexture casts CoinSize to an index into this array, so the order small, medium,
        // large must match CoinSize's values.
        m_arrCoinTextures = new Texture2D[] { s_texSmallCoin, s_texMediumCoin, s_texLargeCoin };
    }

    /// <summary>
    /// Offers are built here only when there is no connection. Otherwise the dictionary stays null
    /// until InitPurchaseOffers is called, and GetOffers and CompletePurchaseOffer depend on it.
    /// </summary>
    private void Start() {
        if(!Util.HasConnection()) {
            InitPurchaseOffers();
        }
    }

    /// <summary>
    /// Loads the information for all the purchase offers
    /// </summary>
    public void InitPurchaseOffers() {
        // Rebuilt on every call, so a coin pack left out earlier appears once the store reports
        // it.
        m_arrOffers = new Dictionary<string, PurchaseOffer>();
        foreach(PurchaseOffer offer in PURCHASE_OFFERS) {
            if(offer.PurchaseType == PurchaseType.COIN_PURCHASE) {
                SmartIAPItem item = SmartIAP.Instance().GetItemInfo(offer.Sku);
                // A coin pack the store does not report is left out entirely, so GetOffers does
                // not list it and it cannot be completed by SKU.
                if(item == null) continue;
                
                offer.Price = item.formattedPrice;
                offer.Title = ParseOfferTitle(item.title);
                offer.Label = item.description;
            }

            // Add throws if two offers share an SKU.
            m_arrOffers.Add(offer.Sku, offer);
        }
    }

    /// <summary>
    /// Replaces the parenthesized suffix in the store title with a single space; titles without it
    /// come back unchanged.
    /// </summary>
    private string ParseOfferTitle(string title) {
        string ret = title;
        ret = ret.Replace("(Swipey Circle)", " ");
        return ret;
    }

    /// <summary>
    /// Returns a new array on each call; its order follows the dictionary's enumeration.
    /// </summary>
    public PurchaseOffer[] GetOffers() {
        PurchaseOffer[] offers = new PurchaseOffer[m_arrOffers.Values.Count];
        m_arrOffers.Values.CopyTo(offers, 0);
        return offers;
    }

    /// <summary>
    /// An unknown SKU is ignored without error.
    /// </summary>
    public void CompletePurchaseOffer(string sku) {
        if (m_arrOffers.ContainsKey(sku))
        {
            CompletePurchaseOffer(m_arrOffers[sku]);
        }
    }



    /// <summary>
    /// Only IAP, video and coin offers are handled here; Facebook and endless offers fall through
    /// with no effect.
    /// </summary>
    public void CompletePurchaseOffer(PurchaseOffer offer)
    {
        switch(offer.PurchaseType) {
            case PurchaseType.IAP_PURCHASE : 
                TreatPurchase(offer);
                break;
            case PurchaseType.VIDEO_ADCOLONY :
            case PurchaseType.COIN_PURCHASE :
                TreatCoinPurchase(offer);
                break;
        }
    }


    /// <summary>
    /// Credits the offer's CoinReward, then publishes the new coin total.
    /// </summary>
    private void TreatCoinPurchase(PurchaseOffer offer) {
        UserManager.AddCoins(offer.CoinReward);
        UserManager.PublishCoins( this );
    }

    private void TreatPurchase(PurchaseOffer offer) {
        switch(offer.Sku) {
            default:
                break;
        }
    }

    /// <summary>
    /// Store and Facebook actions run only if CheckConnectionWithPopup passes. The tracking call at
    /// the end runs for every type, whether or not the action started.
    /// </summary>
    public void InitPurchase(PurchaseOffer offer) {
        switch(offer.PurchaseType) {
            case PurchaseType.IAP_PURCHASE:
            case PurchaseType.COIN_PURCHASE: 
                // The coin reward is passed to SmartIAP as a string along with the SKU.
                if(Util.CheckConnectionWithPopup()) 
                    SmartIAP.Instance().Purchase(offer.Sku, offer.CoinReward.ToString());
                break;
            case PurchaseType.FACEBOOK_INVITE: 
                if(Util.CheckConnectionWithPopup())
                    FacebookManager.GetInstance().InviteFriends();
                break;
            case PurchaseType.FACEBOOK_CONNECT:
                if(Util.CheckConnectionWithPopup())
                    FacebookManager.GetInstance().CallFBLogin();
                break;
            case PurchaseType.VIDEO_ADCOLONY:
                // Video offers use Id as the zone, and coins are added right after ShowV4VC is
                // called.
                if(AdColony.IsV4VCAvailable(offer.Id)) {
                    AdColony.ShowV4VC(false, offer.Id);
                    UserManager.AddCoins(offer.CoinReward);
                } else {
					PopupManager.Show("TXT_SORRY", "TXT_POPUP_NOVIDEOAD", "OK", (PopupManager.PopupCallback)null);
                }
                break;
            case PurchaseType.ENDLESS:
                // When UserManager.NewGame is set, the player confirms a forfeit first: OK calls
                // PlayEndless, while Cancel has no callback and does nothing.
                if(UserManager.NewGame) {
                    PopupManager.Show("TXT_TITLE_FORFEIT", 
                                        new object[] { "FORFL", "FORFR", "TXT_FORFEIT"},
                                        new string[] { "CANCEL", "OK"}, 
                                        new PopupManager.PopupCallback[] { null, PlayEndless},
                                        0,
                                        PopupManager.PopupType.IMAGES_AND_TEXT);
                } else {
                    PlayEndless();
                }
                break;
            
        }

        TrackingManager.GetInstance().Track(TrackingManager.TrackingType.Purchase, new string[] { "Init", offer.Sku});
    }

    /// <summary>
    /// Sets MainLogic's static flags for a fresh endless run (score reset, no save-me prompt, no
    /// challenge) before switching to the InfiniteLevel screen.
    /// </summary>
    private void PlayEndless() {
        MainLogic.ResetScore = true;
        MainLogic.ShowSaveMe = false;
        MainLogic.ChallengeData = null;
        ScreenManager.GetInstance().Go("InfiniteLevel");
    }

    public Texture2D GetCoinTexture(CoinSize size) {
        return m_arrCoinTextures[(int)size];
    }

    /// <summary>
    /// Plain data for one offer. For coin packs, Price, Title and Label are overwritten with store
    /// data.
    /// </summary>
    public class PurchaseOffer {
        public PurchaseType PurchaseType;
	    public string Title;
	    public string Sku;
	    public string Label;
	    public string Price = string.Empty;
	    public int CoinReward;
	    public string Id;
	    public string WhatUserPays;

        /// <summary>
        /// Shorter constructors chain to the full one, defaulting CoinReward to 0 and Id and
        /// WhatUserPays to empty. The six-argument form sets WhatUserPays and leaves Id empty. The
        /// video offer passes seven arguments, so its zone constant lands in Id.
        /// </summary>
        public PurchaseOffer(PurchaseType _type, string _title, string _sku, string _label) : this(_type, _title, _sku, _label, 0){} 
        public PurchaseOffer(PurchaseType _type, string _title, string _sku, string _label, int _coinreward) : this(_type, _title, _sku, _label, _coinreward, string.Empty, string.Empty ) {}
        public PurchaseOffer(PurchaseType _type, string _title, string _sku, string _label, int _coinreward, string _whatUserPays) : this(_type, _title, _sku, _label, _coinreward, string.Empty, _whatUserPays) {}
        public PurchaseOffer(PurchaseType _type, string _title, string _sku, string _label, int _coinreward, string _id, string _whatUserPays) {
            this.PurchaseType = _type;
            this.Title = _title;
            this.Sku = _sku;
            this.Label = _label;
            this.CoinReward = _coinreward;
            this.Id = _id;
            this.WhatUserPays = _whatUserPays;
        }

        /// <summary>
        /// WhatUserPays is not included.
        /// </summary>
        public override string ToString()
        {
            return "PURCHASE_OFFER(" + PurchaseType + ", " + Title + ", " + Sku + ", " + Label + ", " + Price + ", " + CoinReward + ", " + Id + ")";
        }
    }
}
