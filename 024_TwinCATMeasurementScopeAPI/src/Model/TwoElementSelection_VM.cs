/*
 * View model for two combo boxes that pick a pair of elements from RefElements. Each pick is
 * written to FirstElement or SecondElement of the referenced MarkerTable_PairContainer. When one
 * pick is a Marker, the code removes markers of the other orientation from the opposite list and
 * clears an opposite pick whose orientation differs. Both lists are filled again when both or
 * neither are picked. Collection-changed handlers pick again any added item that matches the
 * container's stored element, so picks come back as the lists fill. PositionPlaceholder members
 * never reach either list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
namespace TwinCAT.Measurement.Scope.API.Model
{
	public class TwoElementSelection_VM : ElementSelectionVM
	{

		#region CTOR
		public TwoElementSelection_VM()
		{
			// These assignments go through the setters, so the CollectionChanged handlers are
			// attached from the start.
			FirstMembers = new ObservableCollection<ComboBoxElement>();
			SecondMembers = new ObservableCollection<ComboBoxElement>();
		}
		#endregion

		#region FirstSelectedMember

		private ComboBoxElement _FirstSelectedMember;

		public ComboBoxElement FirstSelectedMember
		{
			get
			{
				return _FirstSelectedMember;
			}
			set
			{
				// Comparison is by reference. Assigning the current value skips the write-back and
				// the refresh, which ends the nested setter calls made by RefreshVisibleLists.
				if (_FirstSelectedMember != value)
				{
					_FirstSelectedMember = value;
					FirstSelectedMemberChanged();
				}
			}
		}

		/// <summary>
		/// Writes the pick's Member, or null when cleared, to the container, then filters the lists
		/// again. The cast throws if ReferencedMember is not a MarkerTable_PairContainer.
		/// </summary>
		internal void FirstSelectedMemberChanged()
		{
			RaisePropertyChanged("FirstSelectedMember");
			((MarkerTable_PairContainer)ReferencedMember).FirstElement = FirstSelectedMember?.Member;
			RefreshVisibleLists();
		}

		#endregion

		#region SecondSelectedMember

		private ComboBoxElement _SecondSelectedMember;

		public ComboBoxElement SecondSelectedMember
		{
			get
			{
				return _SecondSelectedMember;
			}
			set
			{
				if (_SecondSelectedMember != value)
				{
					_SecondSelectedMember = value;
					SecondSelectedMemberChanged();
				}
			}
		}

		internal void SecondSelectedMemberChanged()
		{
			RaisePropertyChanged("SecondSelectedMember");
			((MarkerTable_PairContainer)ReferencedMember).SecondElement = SecondSelectedMember?.Member;
			RefreshVisibleLists();
		}

		/// <summary>
		/// First the first pick filters the second list, then the second pick filters the first
		/// list. Clearing a pick through its setter runs this method again in a nested call before
		/// the outer call goes on.
		/// </summary>
		private void RefreshVisibleLists()
		{
			Marker firstMarker;
			if (FirstSelectedMember != null)
			{
				if ((firstMarker = FirstSelectedMember.Member as Marker) != null)
				{
					if (SecondSelectedMember != null)
					{
						Marker secondMarker;
						if ((secondMarker = SecondSelectedMember.Member as Marker) != null)
							if (firstMarker.Orientation != secondMarker.Orientation)
							{
								SecondSelectedMember = null;
							}
					}
					if (SecondSelectedMember == null)
					{
						// ToList takes a copy first, because removing items from an
						// ObservableCollection while enumerating it throws.
						foreach (var item in SecondMembers.Where(x => x.Member is Marker && ((Marker)x.Member).Orientation != firstMarker.Orientation).ToList())
						{
							SecondMembers.Remove(item);
						}
					}
				}
			}
			if (SecondSelectedMember != null)
			{
				Marker secondMarker;
				if ((secondMarker = SecondSelectedMember.Member as Marker) != null)
				{
					if (FirstSelectedMember != null)
					{
						Marker otherMarker;
						if ((otherMarker = FirstSelectedMember.Member as Marker) != null)
							if (secondMarker.Orientation != otherMarker.Orientation)
							{
								FirstSelectedMember = null;
							}
					}
					if (FirstSelectedMember == null)
					{
						// The variable firstMarker is reused here to hold the second pick's
						// marker.
						if ((firstMarker = SecondSelectedMember.Member as Marker) != null)
						{
							foreach (var item in FirstMembers.Where(x => x.Member is Marker && ((Marker)x.Member).Orientation != firstMarker.Orientation).ToList())
							{
								FirstMembers.Remove(item);
							}
						}
					}
				}
			}
			// When both sides are picked, the lists get every element back, including markers of
			// the other orientation. Adding is checked by Member, so no element appears twice.
			if ((FirstSelectedMember == null && SecondSelectedMember == null) ||
				(FirstSelectedMember != null && SecondSelectedMember != null))
			{
				// if both values are defaulted, we need to refresh our items here
				foreach (var cbe in RefElements.Where(x => !(x.Member is PositionPlaceholder)))
				{
					if (!FirstMembers.Any(x => x.Member == cbe.Member))
					{
						FirstMembers.Add(cbe);
					}
					if (!SecondMembers.Any(x => x.Member == cbe.Member))
					{
						SecondMembers.Add(cbe);
					}
				}
			}
		}

		#endregion

		#region FirstMembers

		private ObservableCollection<ComboBoxElement> _FirstMembers;

		public ObservableCollection<ComboBoxElement> FirstMembers
		{
			get
			{
				return _FirstMembers;
			}
			set
			{
				if (_FirstMembers != value)
				{
					// This reads the old collection through the getter. It is detached before the
					// swap so it no longer triggers picking.
					if (FirstMembers != null)
					{
						FirstMembers.CollectionChanged -= FirstMembers_CollectionChanged;
					}
					_FirstMembers = value;
					FirstMembersChanged();
				}
			}
		}

		internal void FirstMembersChanged()
		{
			RaisePropertyChanged("FirstMembers");
			FirstMembers.CollectionChanged += FirstMembers_CollectionChanged;
		}

		#endregion

		#region SecondMembers

		private ObservableCollection<ComboBoxElement> _SecondMembers;

		public ObservableCollection<ComboBoxElement> SecondMembers
		{
			get
			{
				return _SecondMembers;
			}
			set
			{
				if (_SecondMembers != value)
				{
					if (SecondMembers != null)
					{
						SecondMembers.CollectionChanged -= SecondMembers_CollectionChanged;
					}
					_SecondMembers = value;
					SecondMembersChanged();
				}
			}
		}

		internal void SecondMembersChanged()
		{
			RaisePropertyChanged("SecondMembers");
			SecondMembers.CollectionChanged += SecondMembers_CollectionChanged;
		}

		private void FirstMembers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				//here we reset the preselected value if new generated values are already in the list
				foreach (ComboBoxElement cbe in e.NewItems)
				{
					// An item that matches the stored FirstElement becomes the pick. Setting it
					// writes the same element back to the container and refreshes the lists.
					if (cbe.Member == ((MarkerTable_PairContainer)ReferencedMember).FirstElement)
					{
						FirstSelectedMember = cbe;
					}
				}
			}
		}

		private void SecondMembers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				//here we reset the preselected value if new generated values are already in the list
				foreach (ComboBoxElement cbe in e.NewItems)
				{
					if (cbe.Member == ((MarkerTable_PairContainer)ReferencedMember).SecondElement)
					{
						SecondSelectedMember = cbe;
					}
				}
			}
		}

		#endregion

		#region Regular methods
		/// <summary>
		/// Picks are restored from the new container. FirstOrDefault gives null when the stored
		/// element is not in the list, and that null is then written to the container.
		/// </summary>
		internal override void ReferencedMemberChanged()
		{
			base.ReferencedMemberChanged();
			MarkerTable_PairContainer pairContainer;
			if ((pairContainer = ReferencedMember as MarkerTable_PairContainer) != null)
			{
				FirstSelectedMember = FirstMembers.FirstOrDefault(x => x.Member == pairContainer.FirstElement);
				SecondSelectedMember = SecondMembers.FirstOrDefault(x => x.Member == pairContainer.SecondElement);
			}
		}

		/// <summary>
		/// Removes the outgoing elements from both lists before RefElements is replaced. Current
		/// picks are not cleared here.
		/// </summary>
		protected override void BeforeRefElementsChanged()
		{
			base.BeforeRefElementsChanged();
			if (RefElements != null)
			{
				foreach (ComboBoxElement cbe in RefElements.OfType<ComboBoxElement>())
				{
					if (FirstMembers.Contains(cbe))
					{
						FirstMembers.Remove(cbe);
					}
					if (SecondMembers.Contains(cbe))
					{
						SecondMembers.Remove(cbe);
					}
				}
			}
		}

		/// <summary>
		/// When exactly one side is picked and the new item is a Marker, the item goes into that
		/// side's list. It goes into the other list only if its orientation matches the picked
		/// marker. For example, with only First picked, a marker of another orientation goes into
		/// FirstMembers alone.
		/// </summary>
		private void AddToMemberLists(ComboBoxElement neoValue)
		{
			Marker marker;
			if ((marker = neoValue.Member as Marker) != null)
			{
				if (FirstSelectedMember == null || SecondSelectedMember == null)
				{
					if (FirstSelectedMember != null || SecondSelectedMember != null)
					{
						Marker anotherMarker;
						if (FirstSelectedMember != null && SecondSelectedMember == null)
						{
							if (!FirstMembers.Any(x => x.Member == neoValue.Member))
							{
								FirstMembers.Add(neoValue);
							}
							if ((anotherMarker = FirstSelectedMember.Member as Marker) != null &&
								anotherMarker.Orientation == marker.Orientation &&
								!SecondMembers.Any(x => x.Member == neoValue.Member))
							{
								SecondMembers.Add(neoValue);
							}
						}
						else if (FirstSelectedMember == null && SecondSelectedMember != null)
						{
							if (!SecondMembers.Any(x => x.Member == neoValue.Member))
							{
								SecondMembers.Add(neoValue);
							}
							if ((anotherMarker = SecondSelectedMember.Member as Marker) != null &&
								anotherMarker.Orientation == marker.Orientation &&
								!FirstMembers.Any(x => x.Member == neoValue.Member))
							{
								FirstMembers.Add(neoValue);
							}
						}
						// Returns early so the default step does not add a mismatched marker to
						// both lists.
						return;
					}
				}
			}
			// Default case:
			if (!FirstMembers.Any(x => x.Member == neoValue.Member)) {
				FirstMembers.Add(neoValue);
			}
			if (!SecondMembers.Any(x => x.Member == neoValue.Member)) {
				SecondMembers.Add(neoValue);
			}
		}

		/// <summary>
		/// Runs each non-null, non-placeholder element through AddToMemberLists, so the orientation
		/// rules apply in the same way as for single additions.
		/// </summary>
		protected override void RefElementsChanged()
		{
			base.RefElementsChanged();
			if (RefElements != null)
			{
				foreach (ComboBoxElement cbe in RefElements.OfType<ComboBoxElement>())
				{
					if (cbe != null && !(cbe.Member is PositionPlaceholder))
					{
						AddToMemberLists(cbe);
					}
				}
			}
		}

		protected override void RefElements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			base.RefElements_CollectionChanged(sender, e);
			// Only Add and Remove are handled. Replace, Move and Reset leave both lists as they
			// are.
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (ComboBoxElement cbe in e.NewItems.OfType<ComboBoxElement>())
					{
						if (!(cbe.Member is PositionPlaceholder))
						{
							AddToMemberLists(cbe);
						}
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (ComboBoxElement cbe in e.OldItems.OfType<ComboBoxElement>())
					{
						if (FirstMembers.Contains(cbe))
						{
							// The pick is cleared before the item is removed, so the container's
							// element is set to null and the lists are refreshed.
							if (FirstSelectedMember == cbe)
							{
								FirstSelectedMember = null;
							}
							FirstMembers.Remove(cbe);
						}
						if (SecondMembers.Contains(cbe))
						{
							if (SecondSelectedMember == cbe)
							{
								SecondSelectedMember = null;
							}
							SecondMembers.Remove(cbe);
						}
					}
					break;
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Move:
				case NotifyCollectionChangedAction.Reset:
				default:
					return;
			}
		}
		#endregion

		#region ToString
		/// <summary>
		/// Produces "first - second" and uses NONE for an empty side, for example "NONE - NONE"
		/// when nothing is picked.
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			if (FirstSelectedMember != null)
			{
				builder.Append(FirstSelectedMember.ToString());
			}
			else
			{
				builder.Append("NONE");
			}
			builder.Append(" - ");
			if (SecondSelectedMember != null)
			{
				builder.Append(SecondSelectedMember.ToString());
			}
			else
			{
				builder.Append("NONE");
			}
			return builder.ToString();
		}
		#endregion
	}
}
