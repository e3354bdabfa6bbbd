/*
 * Gives the client one shared set of proxy objects through a lazily created singleton. Every proxy
 * is built by its field initializer when Instance is first read, so they all exist together for
 * the singleton's lifetime. realtimeBattleProxy picks between two of them based on the current
 * battle's type.
 */
using Jalriren.Proxy;
using Jalriren.VO;

namespace Jalriren.Core
{
	/// <summary>
	/// AppProxyに新規追加するProxyを作成する場合は
	/// このファイルを共通本家の定義に強制変更すること
	/// @see:jalriren-common/scripts/common/AppProxy.cs
	/// </summary>
	public class AppProxy
	{
		/// <summary>
		/// Field initializers run as part of the private constructor, so a proxy added here is
		/// created along with the rest on first access to Instance.
		/// </summary>
		public GameProxy gameProxy = new GameProxy();
		public BattleProxy battleProxy = new BattleProxy();
		public FayeProxy fayeProxy = new FayeProxy();
		public MatchingProxy matchingProxy = new MatchingProxy();
		public BlockProxy blockProxy = new BlockProxy();
		public UnitProxy unitProxy = new UnitProxy();
		public FavoriteUnitProxy favoriteUnitProxy = new FavoriteUnitProxy();
		public PlayerProxy playerProxy = new PlayerProxy();
		public EnchantProxy enchantProxy = new EnchantProxy();
		public InventoryProxy inventoryProxy = new InventoryProxy();
		public TradeProxy tradeProxy = new TradeProxy();
		public AppraiseProxy appraiseProxy = new AppraiseProxy();
		public CookingProxy cookingProxy = new CookingProxy();
		public ComposeProxy composeProxy = new ComposeProxy();
		public ChallengeProxy challengeProxy = new ChallengeProxy();
		public DebugProxy debugProxy = new DebugProxy();
		public EvoloveProxy evolveProxy = new EvoloveProxy();
		public QuestProxy questProxy = new QuestProxy();
		public ShopProxy shopProxy = new ShopProxy();
		public StoryProxy storyProxy = new StoryProxy();
		public SummonProxy summonProxy = new SummonProxy();
		public TravelProxy travelProxy = new TravelProxy();
		public MailProxy mailProxy = new MailProxy();
		public ProductionProxy productionProxy = new ProductionProxy();
		public ItemProxy itemProxy = new ItemProxy();
		public FieldProxy fieldProxy = new FieldProxy();
		public FishingProxy fishingProxy = new FishingProxy();
		public MiningProxy miningProxy = new MiningProxy();
		public PaymentShopProxy paymentShopProxy = new PaymentShopProxy();
		public InvitationProxy invitationProxy = new InvitationProxy();
		public GuildProxy guildProxy = new GuildProxy();
		public GroupChatProxy groupChatProxy = new GroupChatProxy();
		public EnemyCatalogProxy enemyCatalogProxy = new EnemyCatalogProxy();
		public PassiveProxy passiveProxy = new PassiveProxy();
		public HousingProxy housingProxy = new HousingProxy();
		public ProduceableFacilityProxy produceableFacilityProxy = new ProduceableFacilityProxy();
		public ExchangeProxy exchangeProxy = new ExchangeProxy();
		public ShikihimeCatalogProxy shikihimeCatalogProxy = new ShikihimeCatalogProxy();
		public PresetProxy presetProxy = new PresetProxy();
		public SoloBattleProxy soloBattleProxy = new SoloBattleProxy();
		/// <summary>
		/// Returned by realtimeBattleProxy for every battle type other than RAID.
		/// </summary>
		public SoloRealtimeBattleProxy soloRealtimeBattleProxy = new SoloRealtimeBattleProxy();
		public FriendProxy friendProxy = new FriendProxy();
		public PlayerRentalProxy playerRentalProxy = new PlayerRentalProxy();
		public HangOverProxy hangOverProxy = new HangOverProxy();
		public AvatarProxy avatarProxy = new AvatarProxy();
		public MessageProxy messageProxy = new MessageProxy();
		public RankingEventProxy rankingEventProxy = new RankingEventProxy();

		/// <summary>
		/// Created once by Instance and never replaced, so all callers share the same proxy objects
		/// and any state they hold.
		/// </summary>
		private static AppProxy _instance;
		private AppProxy() { }

		///////////////////////////////////////////////////////////////////////////////////
		/// getter
		///////////////////////////////////////////////////////////////////////////////////
		public static AppProxy Instance { 
			get { 
				if (_instance == null){
					_instance = new AppProxy(); }
				return _instance; 
			}
		}

		/// <summary>
		/// Chosen on each read rather than stored, so it follows the current battle. Both fayeProxy
		/// and soloRealtimeBattleProxy must implement IRealtimeBattleProxy for this to compile.
		/// </summary>
		public IRealtimeBattleProxy realtimeBattleProxy {
			get {
				// App.core.currentBattleVO must be set before this is read; RAID battles use
				// fayeProxy and every other type uses soloRealtimeBattleProxy.
				if (App.core.currentBattleVO.battleType == BattleVO.BattleType.RAID) {
					return AppProxy.Instance.fayeProxy;
				} else {
					return AppProxy.Instance.soloRealtimeBattleProxy;
				}
			}
		}
	}
}
