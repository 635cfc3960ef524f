/*
 * Holds a fixed, code-defined catalog of display and reward data for in-app products, keyed by the
 * product id strings that BushidoIapItemIds declares. The static constructor fills a private
 * dictionary once. GetExtraData looks up an id and falls back to ProductExtraData.DEFAULT for ids
 * without an entry, so an unknown id does not throw. ProductExtraData is a struct with readonly
 * fields exposed through getters, and BushidoIapItemIds holds the id constants plus IdList, an
 * ordered list of ids.
 */
using System.Collections.Generic;

namespace Iap
{
    public class BushidoIapAssets
    {
        public const string MON_CURRENCY  = "mon_currency";
        
        /// <summary>
        /// Struct containing all the data that we have to add to the data that contains an IOS product.
        /// </summary>
        public struct ProductExtraData
        {
            /// <summary>
            /// Every field is readonly and set only in the two constructors, so a ProductExtraData
            /// never changes after it is built. Copying the struct copies the reference held in
            /// itemsIds, not the dictionary it points to.
            /// </summary>
            private readonly string title;
            private readonly string description;
            private readonly string priceString;
            /// <summary>
            /// Stored separately from description and flavor. In most catalog entries it is the
            /// opening words of flavor followed by an ellipsis.
            /// </summary>
            private readonly string tease;
            private readonly string spriteName;
            /// <summary>
            /// In the catalog, mon matches the coin amount stated in description. For example, the
            /// PILE_OF_GOLD entry says 18,000 in-game coins and stores 18000, and the starter
            /// bundle stores 10000 for its 10,000 coins. The ITEM_BUNDLE1 entry stores 0.
            /// </summary>
            private readonly int mon;
            private readonly string flavor;
            /// <summary>
            /// True only for the STARTER_BUNDLE1 entry. ITEM_BUNDLE1 also has itemsIds yet stores
            /// false, so this flag and a non-null itemsIds do not imply each other.
            /// </summary>
            private readonly bool isBundle;
            /// <summary>
            /// useMore, useOff and percent are stored exactly as given. In the catalog, useMore is
            /// true for five coin entries, each with a non-zero percent, while useOff is false in
            /// every entry.
            /// </summary>
            private readonly bool useMore;
            private readonly bool useOff;
            private readonly int percent;
            /// <summary>
            /// isTopSeller is false in every catalog entry, and isBestDeal is true only for
            /// STARTER_BUNDLE1.
            /// </summary>
            private readonly bool isTopSeller;
            private readonly bool isBestDeal;
            /// <summary>
            /// Maps item id strings to quantities, for example C_Charm_Ressurect to 7 in the
            /// ITEM_BUNDLE1 entry. It is null whenever the shorter constructor is used, which
            /// includes DEFAULT and all six coin entries, so anything reading ItemsIds has to
            /// handle null.
            /// </summary>
            private readonly Dictionary<string, int> itemsIds;

            /// <summary>
            /// Constructor without itemIds.
            /// </summary>
            public ProductExtraData(string title, string tease,string description, string priceString, string spriteName,
                int mon, string flavor, bool isBundle, bool useMore, bool useOff, int percent, bool isTopSeller,
                bool isBestDeal)
                {
                    // Assigns every field, including an explicit null for itemsIds. A struct
                    // constructor must assign all fields before it returns, so none of these
                    // assignments can be dropped.
                    this.title = title;
                    this.description = description;
                    this.priceString = priceString;
                    this.spriteName = spriteName;
                    this.mon = mon;
                    this.flavor = flavor;
                    this.isBundle = isBundle;
                    this.useMore = useMore;
                    this.useOff = useOff;
                    this.percent = percent;
                    this.isTopSeller = isTopSeller;
                    this.isBestDeal = isBestDeal;
                    this.itemsIds = null;
                    this.tease = tease;
                }
            /// <summary>
            /// Constructor with itemIds.
            /// </summary>
            public ProductExtraData(string title, string tease, string description, string priceString, string spriteName,
                int mon, string flavor, bool isBundle, bool useMore, bool useOff, int percent, bool isTopSeller,
                bool isBestDeal, Dictionary<string, int> itemsIds)
                {
                    // Identical to the first constructor except that it stores the caller's
                    // dictionary reference itself. Later changes to that dictionary show through
                    // ItemsIds.
                    this.title = title;
                    this.description = description;
                    this.priceString = priceString;
                    this.spriteName = spriteName;
                    this.mon = mon;
                    this.flavor = flavor;
                    this.isBundle = isBundle;
                    this.useMore = useMore;
                    this.useOff = useOff;
                    this.percent = percent;
                    this.isTopSeller = isTopSeller;
                    this.isBestDeal = isBestDeal;
                    this.itemsIds = itemsIds;
                    this.tease = tease;
                }

            /// <summary>
            /// The value returned for unknown ids. It is built with the shorter constructor, so it
            /// has empty strings, zero mon and percent, all flags false and a null itemsIds.
            /// </summary>
            public static readonly ProductExtraData DEFAULT 
                = new ProductExtraData(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 0,
                        string.Empty, false, false, false, 0, false, false);
            /// <summary>
            /// Plain getters over the readonly fields. None of them computes or formats anything.
            /// </summary>
            public string SpriteName { get { return spriteName; } }
            public int Mon { get { return mon; } }
            public string Flavor { get { return flavor; } }
            public bool UseMore { get { return useMore; } }
            public int Percent { get { return percent; } }
            public bool UseOff { get { return useOff; } }
            public bool IsTopSeller { get { return isTopSeller; } }
            public bool IsBestDeal { get { return isBestDeal; } }
            /// <summary>
            /// Returns the stored dictionary, not a copy, and returns null for entries built
            /// without items.
            /// </summary>
            public Dictionary<string, int> ItemsIds { get { return itemsIds; } }

            public bool IsBundle
            {
                get { return isBundle; }
            }
            
            public string Title
            {
                get { return title; }
            }

            public string Description
            {
                get { return description; }
            }

            public string PriceString
            {
                // Returns the fixed text written into each entry, such as US$0.99 for
                // ITEM_BUNDLE1. Nothing here derives it from a price amount.
                get { return priceString; }
            }

            public string Tease
            {
                get { return tease; }
            }
        }
        
        /// <summary>
        /// Filled once by the static constructor and read only through GetExtraData afterwards.
        /// </summary>
        private static readonly Dictionary<string, ProductExtraData> dictionaryOfProductsExtraData;

        /// <summary>
        /// Runs before BushidoIapAssets is first used, so the dictionary is always filled before
        /// any GetExtraData call reads it. The collection initializer adds entries one by one, so a
        /// repeated key would throw while the type is being initialized.
        /// </summary>
        static BushidoIapAssets()
        {
            // Holds eight entries. HANDFUL_OF_GOLD, ITEM_BUNDLE2, UPGRADE_BUNDLE1 and
            // UPGRADE_BUNDLE2 have no entry and resolve to DEFAULT. The six coin entries use the
            // shorter constructor, and ITEM_BUNDLE1 and STARTER_BUNDLE1 pass itemsIds.
            dictionaryOfProductsExtraData = new Dictionary<string, ProductExtraData>
            {
                    {
                        BushidoIapItemIds.ITEM_BUNDLE1,
                        new ProductExtraData(
                            title:"Revival Charm Pack",
                            tease:"These miraculous charms infuses the...",
                            description: "7x Revival Tokens. Revive at last checkpoint.",
                            priceString: "US$0.99",
                            spriteName: "GUI_IAP_itembundle_1",
                            mon:0,
                            flavor:"Keep on fighting after a defeat! These miraculous charms infuses the warrior with Shinto guardian spirits and give them a second chance!",
                            isBundle:false,
                            useMore:false,
                            useOff:false,
                            percent:0,
                            isTopSeller:false,
                            isBestDeal:false,
                            itemsIds: new Dictionary<string, int>
                            {   {"C_Charm_Ressurect", 7},   }
                        )
                    },
                                                                			
                    {
                        BushidoIapItemIds.PILE_OF_GOLD,
                        new ProductExtraData(
                        title:                        	"Pile of Gold",
                        tease:                        	"A collection of valuables from...",
                        description:                    "18,000 in-game coins.",
                        priceString:                    "US$1.99",
                        spriteName:                   	"GUI_Resource_1",
						mon:							18000,
                        flavor:                        	"A collection of valuables from a noble who passed you by and saw a honorable persuit in your eyes.",
                        isBundle:                      	false,
                        useMore:                       	false,
                        useOff:                        	false,
                        percent:                       	0,
                        isTopSeller:                   	false,
                        isBestDeal:                    	false
                        )
                    },
					
					{
						BushidoIapItemIds.BAG_OF_GOLD,
						new ProductExtraData(
                        title:                        	"Bag of Gold",
                        tease:                        	"Wealthy merchants carry their...",
                        description:                    "50,000 in-game coins.",
                        priceString:                    "US$4.99",
                        spriteName:                     "GUI_Resource_2",
						mon:                          	50000,
                        flavor:                       	"Wealthy merchants carry their profits in bags like this. One of them had Asano save his family from an attack and wishes to return his favor.",
                        isBundle:                     	false,
                        useMore:                      	true,
                        useOff:                       	false,
                        percent:                      	11,
                        isTopSeller:                  	false,
                        isBestDeal:                   	false
                        )
                    },
                
                    {
                        BushidoIapItemIds.SACK_OF_GOLD,
                        new ProductExtraData(
                        title:                        	"Sack of Gold",
                        tease:                        	"A collection of gold and jewelry from...",
                        description:                    "110,000 in-game coins.",
                        priceString:                    "US$9.99",
                        spriteName:                   	"GUI_Resource_3",
                        mon:                          	110000,
                        flavor:                        	"A collection of gold and jewelry from the inheritance of an extravagant Hatamoto. He is willing to invest it in you if it means Lord Asano's safety.",
                        isBundle:                     	false,
                        useMore:                      	true,
                        useOff:                       	false,
                        percent:                      	22,
                        isTopSeller:                  	false,
                        isBestDeal:                   	false
                        )
                    },
                
                    {
                        BushidoIapItemIds.HEAP_OF_GOLD,
                        new ProductExtraData(
                        title:                          "Heap of Gold",
                        tease:                        	"An extravagant gift from a lavish aristocrat who...",
                        description:                    "240,000 in-game coins.",
                        priceString:                    "US$19.99",
                        spriteName:                     "GUI_Resource_4",
                        mon:                          	240000,
                        flavor:                       	"An extravagant gift from a lavish aristocrat who believes in your pure heart and honest belief.",
                        isBundle:                     	false,
                        useMore:                      	true,
                        useOff:                       	false,
                        percent:                      	33,
                        isTopSeller:                  	false,
                        isBestDeal:                   	false
                        )
                    },
               
                    {
                        BushidoIapItemIds.CHEST_OF_GOLD,
                        new ProductExtraData(
                        title:                         	"Chest of Gold",
                        tease:                        	"The word of your quest has...",
                        description:                    "650,000 in-game coins.",
                        priceString:                    "US$49.99",
                        spriteName:                     "GUI_Resource_5",
                        mon:                          	650000,
                        flavor:                       	"The word of your quest has reached a sumptuous Feudal Lord Daimyo from a near province. He wishes to support your mission with an opulent sum of gold and jewels.",
                        isBundle:                     	false,
                        useMore:                      	true,
                        useOff:                       	false,
                        percent:                      	44,
                        isTopSeller:                  	false,
                        isBestDeal:                   	false
                        )
                    },
                
                    {
                        BushidoIapItemIds.TREASURE_COFFER,
                        new ProductExtraData(
                        title:                        	"Treasure Coffer",
                        tease:                        	"Inconceivable treasure comprised of...",
                        description:                    "1,500,000 in-game coins.",
                        priceString:                    "US$99.99",
                        spriteName:                     "GUI_Resource_6",
                        mon:                          	1500000,
                        flavor:                       	"Inconceivable treasure comprised of an enormous quantity of gems, jewelry, gold bars and jade pieces from an opulent gift of the Shogun, the Supreme General of Japan.",
                        isBundle:                     	false,
                        useMore:                      	true,
                        useOff:                       	false,
                        percent:                      	66,
                        isTopSeller:                  	false,
                        isBestDeal:                   	false
                        )
                    },

                    {
                        BushidoIapItemIds.STARTER_BUNDLE1,
                        new ProductExtraData(
                            title:"Starter Pack",
                            tease:"Start with an edge! Check them out!",
                            description: "This great offer includes a Superior Quality Katana, a Kusari chain armor, a Tatami chain coif, 7x Revival Charms, +8 Inventory Slots Backpack and 10,000 coins!",
                            priceString: "US$2.99",
                            spriteName: "GUI_IAP_starterbundle_1",
                            mon:10000,
                            flavor:"Great assortment of equipment for a worthy samurai warrior. Start with an edge in combat!",
                            isBundle:true,
                            useMore:false,
                            useOff:false,
                            percent:0,
                            isTopSeller:false,
                            isBestDeal:true,
                            itemsIds: new Dictionary<string, int>
                            {   {"W_Katana_sup", 1}, {"A_Kusari", 1}, {"A_Tatami", 1}, {"P_Slot_D", 1}, {"C_Charm_Ressurect", 7}   }
                        )
                    }
            };
        }

        /// <summary>
        /// Returns the catalog entry for itemId, or DEFAULT when there is none. For example,
        /// BAG_OF_GOLD yields mon 50000 with percent 11, and HANDFUL_OF_GOLD yields DEFAULT with
        /// mon 0. A null itemId makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public static ProductExtraData GetExtraData(string itemId)
        {
            ProductExtraData productExtraData;
            if (dictionaryOfProductsExtraData.ContainsKey(itemId))
            {
                productExtraData = dictionaryOfProductsExtraData[itemId];
            }
            else
            {
                // A missing id is not treated as an error here. The caller receives DEFAULT and
                // cannot tell from the return alone that the lookup failed.
                productExtraData = ProductExtraData.DEFAULT;
            }
            return productExtraData;
        }
    }

    /// <summary>
    /// String constants for product ids. The same values act as keys in the BushidoIapAssets
    /// dictionary and as the contents of IdList.
    /// </summary>
    public static class BushidoIapItemIds
    {
        /// <summary>
        /// Coin pack ids follow the pattern resource_N, with N from 0 to 6.
        /// </summary>
        public const string HANDFUL_OF_GOLD = "resource_0";
        public const string PILE_OF_GOLD = "resource_1";
        public const string BAG_OF_GOLD = "resource_2";
        public const string SACK_OF_GOLD = "resource_3";
        public const string HEAP_OF_GOLD = "resource_4";
        public const string CHEST_OF_GOLD = "resource_5";
        public const string TREASURE_COFFER = "resource_6";

        /// <summary>
        /// Bundle ids are named by kind and number rather than by size.
        /// </summary>
        public const string ITEM_BUNDLE1 = "itembundle_1";
        public const string ITEM_BUNDLE2 = "itembundle_2";
        public const string STARTER_BUNDLE1 = "starterbundle_1";
        public const string UPGRADE_BUNDLE1 = "upgradebundle_1";
        public const string UPGRADE_BUNDLE2 = "upgradebundle_2";

        /// <summary>
        /// A public static field that is not readonly, so other code can replace the list or edit
        /// its contents after the static constructor has filled it.
        /// </summary>
        public static List<string> IdList;
        static BushidoIapItemIds()
        {
            // Eight ids: the starter bundle, then the item bundle, then coin packs in the order 3,
            // 4, 2, 1, 5, 6 as the trailing notes mark, which is not size order. Every id listed
            // here has a catalog entry, so GetExtraData returns real data for each one.
            IdList = new List<string>
            {
                    STARTER_BUNDLE1,
                    ITEM_BUNDLE1,
                    SACK_OF_GOLD,   // COIN PACK 3
                    HEAP_OF_GOLD,   // COIN PACK 4
                    BAG_OF_GOLD,    // COIN PACK 2
                    PILE_OF_GOLD,	// COIN PACK 1
                    CHEST_OF_GOLD,  // COIN PACK 5 
                    TREASURE_COFFER // COIN PACK 6
            };
        }
    }

}
