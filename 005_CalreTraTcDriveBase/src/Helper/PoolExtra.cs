/*
 * Builds, once per concrete subclass, a sorted list of article models taken from the data sheets
 * of a base pool, and looks models up by order code. The first read of Instance creates the object
 * under a lock, converts each data sheet to models through the subclass's GetModels, sorts them
 * and then calls the EndingFillModelList hook. Lookups first rewrite the order code through the
 * base pool's substitutes. Static loaders create several pool subclasses in parallel threads or
 * one after another. ArticleNotFoundException is the error a failed lookup throws.
 */
using Privalix.TcDriveCommon.Exceptions;
using CalreTra.TcDriveBase.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace CalreTra.TcDriveBase.Helper
{
	public abstract class PoolExtra<POOL_EXTRA_TYPE, MODEL_TYPE, DS_TYPE, POOL_TYPE, PARAM_TYPE>
		where POOL_EXTRA_TYPE : PoolExtra<POOL_EXTRA_TYPE, MODEL_TYPE, DS_TYPE, POOL_TYPE, PARAM_TYPE>
		where MODEL_TYPE : IArticleModel, IComparable, IComparable<MODEL_TYPE>
		where POOL_TYPE : Pool<DS_TYPE, POOL_TYPE>
	{
		protected List<MODEL_TYPE> modelList = new List<MODEL_TYPE>();

		/// <summary>
		/// Static in a generic class, so each closed POOL_EXTRA_TYPE has its own singleton.
		/// </summary>
		private static POOL_EXTRA_TYPE instance = default;
		private static string PoolTypeName = typeof(POOL_TYPE).ToString();

		protected abstract List<MODEL_TYPE> GetModels(DS_TYPE ds);
		protected abstract POOL_TYPE BasePool { get; }

		public static POOL_EXTRA_TYPE Instance
		{
			get
			{
				if (instance == null)
				{
					CreateInstance();
				}
				return instance;
			}
		}

		private static void CreateInstance()
		{
			// The null check is repeated under the lock so that concurrent first readers of
			// Instance build only one object; instance is assigned only after FillModelList
			// returns, so Instance never hands out a half-filled list.
			lock (PoolTypeName)
			{
				if (instance == null)
				{
					Stopwatch instanceStopwatch = Stopwatch.StartNew();
					POOL_EXTRA_TYPE newInstance = (POOL_EXTRA_TYPE)Activator.CreateInstance(typeof(POOL_EXTRA_TYPE));
					newInstance.FillModelList();
					instance = newInstance;
					instanceStopwatch.Stop();
				}
			}
		}

		protected void FillModelList()
		{
			// Filling happens only while the list is empty; if GetModels yields nothing for every
			// sheet, each later ModelList read scans the pool again.
			if (modelList.Count == 0)
			{
				// A fresh POOL_TYPE object is created here and GetInstance is called on it, rather
				// than reading BasePool.
				POOL_TYPE basePool = (POOL_TYPE)Activator.CreateInstance(typeof(POOL_TYPE));
				foreach (DS_TYPE ds in basePool.GetInstance().DataSheetList)
				{
					modelList.AddRange(GetModels(ds));
				}
				// Sorting uses MODEL_TYPE's own comparison; EndingFillModelList then sees the
				// complete sorted list.
				modelList.Sort();
				EndingFillModelList();
			}
		}

		protected virtual void EndingFillModelList() { }

		public IList<MODEL_TYPE> ModelList
		{
			get
			{
				FillModelList();
				return modelList;
			}
		}

		public OrderCodeSubstitutes OrderCodeSubs
		{
			get
			{
				return BasePool.OrderCodeSubstitutes;
			}
		}

		public static bool IsNotDeprecated(IArticleModel art)
		{
			return (art.ReleaseState == ReleaseEnumType.release) ||
				(art.ReleaseState == ReleaseEnumType.releaseCustomerSpecific) ||
				(art.ReleaseState == ReleaseEnumType.releaseInternal);
		}

		public static bool IsDeprecated(IArticleModel art)
		{
			return (art.ReleaseState == ReleaseEnumType.deprecated) ||
				(art.ReleaseState == ReleaseEnumType.deprecatedInternal) ||
				(art.ReleaseState == ReleaseEnumType.deprecatedCustomerSpecific);
		}

		public static bool IsDeprecated(IArticle art)
		{
			return IsDeprecated(art.GeneralModel);
		}

		/// <summary>
		/// No match returns default, which is null for reference model types; any exception thrown
		/// by the code rewrite or the search becomes ArticleNotFoundException, whose message shows
		/// the original code if the rewrite failed.
		/// </summary>
		public MODEL_TYPE LookupFromOrderCode(string generalOrderCode)
		{
			try
			{
				generalOrderCode = OrderCodeSubs.actualizeOrderCode(generalOrderCode);
				// Reads the field directly instead of ModelList, so this depends on the list
				// having been filled, as Instance does.
				return modelList.FirstOrDefault(c => c.GeneralOrderCode == generalOrderCode);
			}
			catch (Exception)
			{
				throw new ArticleNotFoundException($"Product {generalOrderCode} not found", "TcDriveBaseExt");
			}
		}

		/// <summary>
		/// Returns an empty list when nothing matches; exceptions from the rewrite propagate
		/// unchanged.
		/// </summary>
		public IList<MODEL_TYPE> LookupAllFromOrderCode(string generalOrderCode)
		{
			generalOrderCode = OrderCodeSubs.actualizeOrderCode(generalOrderCode);
			return (from c in modelList
							where c.GeneralOrderCode == generalOrderCode
							select c).ToList();
		}

		/// <summary>
		/// Produces one article per model, in the input order.
		/// </summary>
		public static List<IArticle> ConvertToArticleList(IList<IArticleModel> list)
		{
			var interfaceList = new List<IArticle>();
			foreach (IArticleModel art in list)
			{
				interfaceList.Add(art.CreateArticle());
			}
			return interfaceList;
		}

		/// <summary>
		/// These three loads run one after another on the calling thread, which keeps them
		/// sequential even when called from the multithreaded loader.
		/// </summary>
		public static void LoadDriveAndMotorPool()
		{
			DrivePoolExtra.CreateInstance();
			MotorPoolExtra.CreateInstance();
			MotorAddendaPoolExtra.CreateInstance();
		}

		/// <summary>
		/// Starts Threads loading the Pools.
		/// </summary>
		public static void LoadAllExtraPoolsMultiThreaded()
		{
			Stopwatch allPoolsStopwatch = Stopwatch.StartNew(); ;
			var threads = new List<Thread>
			{
				new Thread(LoadDriveAndMotorPool),
				new Thread(BrakeResistancePoolExtra.CreateInstance),
				new Thread(GearboxPoolExtra.CreateInstance),
				new Thread(CablePoolExtra.CreateInstance),
				new Thread(AccessoriesPoolExtra.CreateInstance),
				new Thread(FeedbackPoolExtra.CreateInstance)
			};
			foreach (var th in threads) { th.Start(); }
			// Every thread is started before any Join, so all six loads run concurrently and the
			// method returns only after all have finished.
			foreach (var th in threads) { th.Join(); }
			allPoolsStopwatch.Stop();
		}

		/// <summary>
		/// Starts singlethreaded loading the Pools.
		/// </summary>
		public static void LoadAllExtraPoolsSingleThreaded()
		{
			Stopwatch allPoolsStopwatch = Stopwatch.StartNew();
			Stopwatch driveMotorPoolStopwatch = Stopwatch.StartNew();
			
			LoadDriveAndMotorPool();
			GearboxPoolExtra.CreateInstance();
			BrakeResistancePoolExtra.CreateInstance();
			CablePoolExtra.CreateInstance();
			AccessoriesPoolExtra.CreateInstance();
			FeedbackPoolExtra.CreateInstance();

			allPoolsStopwatch.Stop();
		}
	}

	public class ArticleNotFoundException : BaseException
	{
		/// <summary>
		/// Passes an empty message; the caller's file, member and line are filled in by the
		/// compiler.
		/// </summary>
		public ArticleNotFoundException(
			string source,
			[CallerLineNumber] int line = 0,
			[CallerFilePath] string file = "",
			[CallerMemberName] string callerMember = "")
		: this(string.Empty, null, source, file, callerMember, line)
		{ }

		public ArticleNotFoundException(
			string msg,
			string source,
			[CallerFilePath] string file = "",
			[CallerMemberName] string callerMember = "",
			[CallerLineNumber] int line = 0)
		: this(msg, null, source, file, callerMember, line)
		{ }

		public ArticleNotFoundException(
			string msg,
			Exception inner,
			string source,
			[CallerFilePath] string file = "",
			[CallerMemberName] string callerMember = "",
			[CallerLineNumber] int line = 0)
		: base(msg, inner, source, file, callerMember, line)
		{ }

		/// <summary>
		/// No constructor sets this, so it stays null unless a caller assigns it.
		/// </summary>
		public string OrderCode { get; set; }
	}

}
