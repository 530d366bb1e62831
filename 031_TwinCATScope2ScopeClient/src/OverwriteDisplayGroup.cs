/*
 * Drives an overwrite-mode (YT) scope display that draws incoming sample frames into a fixed-width
 * window and starts a new page once data runs past the window's end. Live frames arrive through
 * OnFrameDataEvent, are appended to the display buffers, and are turned into display events by
 * NewDisplayFrameRoll or by the trigger branches. GetFrame and Goto move the window when not live
 * and request missing data through Goto_OrderData. The window bounds DST/DET, the frame bounds
 * FST/FET, the buffered range BST/BET and the openTriggerTimes list are shared by all of these
 * methods.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Logging;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.ScopeClient
{
	public class OverwriteDisplayGroup : DisplayGroup
	{
		/// <summary>
		/// The group is built in YTOverwrite mode. The base constructor receives 0 as its final
		/// argument.
		/// </summary>
		internal OverwriteDisplayGroup(TcAdsScopeClient parent, ReceiveMultiGroup baseGroup, int maxResolution)
			: base(parent, baseGroup, maxResolution, scopeDisplayModes.YTOverwrite, 0)
		{
		}

		public override void StartDisplay()
		{
			OrderStatusTimes();
			// EndTime is used as the window's end, so the first page shows the most recent
			// UsedDisplayWidth of data.
			StartDisplayAtPosition(EndTime);
		}

		public override void StartDisplayAtPosition(long endtime)
		{
			OrderStatusTimes();
			ResetSlowDown();
			StartDisplay(endtime);
		}

		/// <summary>
		/// The position is taken as the window start and UsedDisplayWidth is added to get the end.
		/// For example, position 1000 with width 500 gives an end of 1500 and DST 1000.
		/// </summary>
		public void StartDisplaySlave(long position)
		{
			OrderStatusTimes();
			ResetSlowDown();
			StartDisplay(position + UsedDisplayWidth);
		}

		#region Override

		/// <summary>
		/// Frames for other group handles are ignored, as are frames that arrive while not live or
		/// that end before BET. The finally block runs even on the early returns, so the next frame
		/// range always begins at this frame's end and spans data_frame_width.
		/// </summary>
		protected override void OnFrameDataEvent(object sender, FrameDataEventArgs e)
		{
			if (e.GroupHandle != baseGroup.Handle) return;
			try
			{
				if (!live) return;
				if (e.FrameEndTime == 0) StopDisplay();
				if (e.FrameEndTime < BET) return;

				// Channel frames with no time stamps are skipped, so empty channels never reach
				// the buffers.
				foreach (IChannelFrame cf in e.ChannelFrames.Where(cf => cf.Times.Length > 0))
                {
                    DisplayBuffers[cf.Channel].AddDisplayFrame(cf);
                }

				BET = e.FrameEndTime;
				// BST counts as unset while it is 0, so only the first accepted frame sets it.
				if (BST == 0) BST = e.FrameStartTime;

				// Once true, this flag stays latched.
				FirstTriggerElapsed |= BET >= TriggerTime;
                if (StopDisplayTriggerMode & !ClearWithTrigger_StopDisplay & !StartDisplayTriggerMode)
                {
                    if (WaitOnTrigger) // Trigger active
                    {
                        // The window is placed so that it ends at the earliest open trigger. For
                        // example, trigger 10000 with width 2000 gives DST 8000 and DET 10000.
                        DST = openTriggerTimes[0] - UsedDisplayWidth;
                        DET = DST + UsedDisplayWidth;
                        FST = DST;
                        ThrowDisplayFrameEvent(true, false, true, DST, DET);
                        FST = DST;
                        FET = FST + data_frame_width;
                        // Buffers keep a maxRecordSampleTime margin around the window. Triggers at
                        // or before DET are then dropped because the page already covers them.
                        TrimDisplayBuffers(DST - maxRecordSampleTime, DET + maxRecordSampleTime);
                        while (openTriggerTimes.Count > 0 && openTriggerTimes[0] <= DET) openTriggerTimes.RemoveAt(0);

                        // If another trigger is still pending, it becomes TriggerTime and
                        // WaitOnTrigger stays set, so the next frame draws the page for that
                        // trigger.
                        if (openTriggerTimes.Count > 0)
                        {
                            TriggerTime = openTriggerTimes[0];
                            return;
                        }

                        WaitOnTrigger = false;
                        return;
                    }

                    // With no trigger waiting, the current frame range is drawn without clearing.
                    ThrowDisplayFrameEvent(true, false, false, FST, FET);
                }
                else if (StopDisplayTriggerMode & ClearWithTrigger_StopDisplay & live & !StartDisplayTriggerMode)
                {
                    // This is the same paging as above, but the buffers are cleared before the
                    // triggered page is raised.
                    if (WaitOnTrigger) // Trigger active
                    {
                        DST = openTriggerTimes[0] - UsedDisplayWidth;
                        DET = DST + UsedDisplayWidth;
                        ClearDisplayBuffers();
                        ThrowDisplayFrameEvent(true, false, true, DST, DET);
                        while (openTriggerTimes.Count > 0 && openTriggerTimes[0] <= DET) openTriggerTimes.RemoveAt(0);

                        if (openTriggerTimes.Count > 0)
                        {
                            TriggerTime = openTriggerTimes[0];
                            return;
                        }

                        WaitOnTrigger = false;
                    }
                }
                else
                {
                    // While the start-trigger page is in progress, frames are drawn one after
                    // another. The mode ends once FET reaches StartDisplayTriggerElapsed plus one
                    // display width.
                    if (StartDisplayTriggerMode && LastClearWithTrigger_StartDisplay == DST)
                    {
                        RaiseDisplayEvent(true, false, false, FST, FET);
                        if (StartDisplayTriggerElapsed + UsedDisplayWidth <= FET) StartDisplayTriggerMode = false;
                        FST = FET;
                        FET = FST + data_frame_width;
                    }
                    else
                    {
                        // The frame is clamped to buffered data and, for fixed display times, to
                        // the window.
                        if (FST < BST) FST = BST;
                        if (FixedDisplayTimes)
                        {
                            if (FST < DST) FST = DST;
                            if (FET > DST + UsedDisplayWidth) FET = DST + UsedDisplayWidth;
                        }

                        // A roll happens only when the buffers reach FET, so a page is never drawn
                        // past the data received.
                        if (BET >= FET) NewDisplayFrameRoll();
                        if (StartDisplayTriggerMode && StartDisplayTriggerElapsed + UsedDisplayWidth < FET)
                            StartDisplayTriggerMode = false;
                    }
                }
            }
			finally
			{
				FST = e.FrameEndTime;
				FET = FST + data_frame_width;
			}
		}

		/// <summary>
		/// Draws the current frame into the page. When the frame passes the window end, the window
		/// either moves forward one width or the frame is cut at the window end. Markers are then
		/// drawn and buffers outside the window are trimmed.
		/// </summary>
		internal override void NewDisplayFrameRoll()
		{
			if (!live) return;
			if (BET < FET) return;
			// Special Case
			if (StopDisplayTriggerMode && openTriggerTimes.Count > 0 && openTriggerTimes.Last() > DST && openTriggerTimes.Last() < DET)
			{
				// The latest open trigger that lies inside the window becomes the new window
				// start, and the method returns without drawing markers.
				DST = openTriggerTimes.Last();
				DET = DST + UsedDisplayWidth;
				RaiseDisplayEvent(true, false, false, DST, FET);
				TrimDisplayBuffers(DST - maxRecordSampleTime, DET + maxRecordSampleTime);
				return;
			}

			// Apart from that case, stop-trigger mode leaves page placement to OnFrameDataEvent.
			if (StopDisplayTriggerMode) return;

			// bild verschieben oder nicht
			if (parent.StartTime == FST && !FixedDisplayTimes) DST = parent.StartTime;
			// if no more data 
			if (DET <= parent.StartTime) // kein Bild
			{
				// The window ends before the parent's start time, so no event is raised. A
				// non-fixed window moves to the start, while a fixed window only extends DET,
				// capped at EndTime.
				if (!FixedDisplayTimes)
				{
					DST = parent.StartTime;
					DET = DST + UsedDisplayWidth;
				}
				else
				{
					long newDET = DST + UsedDisplayWidth;
					if (EndTime < newDET) newDET = EndTime;
					DET = newDET;
				}
			}
			else if (FST > DST + UsedDisplayWidth) // neues Bild
			{
				// The frame begins after the window end. For example, DST 0 with width 1000 and
				// FST 1200 moves the window to 1000–2000, and the draw runs from DST to FET.
				if (!FixedDisplayTimes)
				{
					DST += UsedDisplayWidth;
					DET = DST + UsedDisplayWidth;
				}

				RaiseDisplayEvent(true, false, false, DST, FET);
			}
			else if (FET > DST + UsedDisplayWidth) // rest mit altem Bild
			{
				// The frame straddles the window end, so only the part up to the end is drawn.
				RaiseDisplayEvent(true, false, false, FST, DST + UsedDisplayWidth);
			}
			else // mit neuem Bild
			{
				RaiseDisplayEvent(true, false, false, FST, FET);
			}

			RefreshRelativMarkerPositions();

			// Draw markers
			ThrowMarkerFrameEvent(clientMarkers.Where(x => x.TimePosition >= FST && x.TimePosition <= FET).ToList());

			// The upper trim bound is DET plus the margin, or FET when FET lies further out, so
			// undrawn frame data is kept.
			TrimDisplayBuffers(DST - maxRecordSampleTime, (DET + maxRecordSampleTime < FET) ? FET : DET + maxRecordSampleTime);
		}

		/// <summary>
		/// When Core is positive, the process affinity is set to CorePtr if it differs; a failure
		/// is only logged. Channel frames come from the channel groups first. If none are returned,
		/// they come from every buffer with a non-negative BufferStartTime. If still none, the
		/// event carries times only.
		/// </summary>
		internal override void ThrowDisplayFrameEvent(bool forward, bool timesOnly, bool clear, long frameStart, long frameEnd)
		{
			var process = Process.GetCurrentProcess();
			if (Core > 0 && process.ProcessorAffinity != CorePtr)
			{
				try
				{
					process.ProcessorAffinity = CorePtr;
				}
				catch (Exception e)
				{
					LoggingManager.LogLine(new ClientLog("Failed to assign cores -> " + e.Message, Severity.Error, category: "Scope Client", data: this));
				}
			}
			var args = new DisplayFrameEventArgs(forward, timesOnly, clear, RecordStartTime, EndTime, Position);
			if (!timesOnly)
			{
				foreach (ChannelGroup channelGroup in ChannelGroups)
				{
					DisplayFrameEventArgs.ChannelFrame? cval = GetChannelFrame(channelGroup, frameStart, frameEnd);
					if (cval != null) args.ChannelFrames.Add((DisplayFrameEventArgs.ChannelFrame)cval);
				}

				if (args.ChannelFrames.Count == 0)
				{
					foreach (IDisplayBuffer displayBuffer in DisplayBuffers.Values)
					{
						if (displayBuffer.BufferStartTime >= 0)
						{
							args.ChannelFrames.Add(displayBuffer.NewDisplayFrame(frameStart, frameEnd));
						}
					}

					if (args.ChannelFrames.Count == 0)
					{
						args.RefreshTimeOnly = true;
					}
				}
			}

			AddDisplayEvent(args);
		}

		/// <summary>
		/// Pages through recorded data when not live. The space argument must lie between
		/// sample_width and UsedDisplayWidth.
		/// </summary>
		public override void GetFrame(bool forward, long space)
		{
			if (live) throw new ScopeClientException(ScopeClientErrorCode.SendGroupLiveMode, "GetFrame");
			if (!connected) ConnectGroup();
			if (space < sample_width) throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange, $"Sampletime ({sample_width}) < getFrameSize ({space})");
			if (space > UsedDisplayWidth) throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange, $"getFrameSize ({space}) > displayWidth ({UsedDisplayWidth})");

			if (live) StopDisplay();
			if (forward)
			{
				// A full-width step moves the window one page on, and the frame covers the last
				// space of it.
				if (space == UsedDisplayWidth)
				{
					if (DST < RecordStartTime) DST = RecordStartTime;
					Goto(DST + space);
					FST = DET - space;
					FET = DET;
				}
				else
				{
					// A partial step either grows DET by space or, once the window is full, jumps
					// one width ahead. For example, DST 0, DET 1000, width 1000 and space 200 go
					// to DST 1000, DET 1200. DET is capped at EndTime.
					if (DET <= EndTime)
					{
						if (DET >= DST + UsedDisplayWidth)
						{
							if (DST + UsedDisplayWidth != EndTime)
							{
								Goto(DST + UsedDisplayWidth);
								DET = DST + space;
							}
						}
						else
						{
							DET += space;
						}

						if (DET > EndTime) DET = EndTime;
						FST = DST;
						FET = DET;
					}
				}
			}
			else
			{
				if (space == UsedDisplayWidth)
				{
					// DST is raised so that the step back never starts before RecordStartTime.
					if (DST < RecordStartTime + space) DST = RecordStartTime + space;
					Goto(DST - space);
					FST = DST;
					FET = DST + space;
				}
				else
				{
					// A partial step back shrinks DET by space. Once the window is reduced to its
					// start, it moves back one full width, or to RecordStartTime if less remains.
					if (DET > EndTime) DET = EndTime;
					if (DET - space >= RecordStartTime)
					{
						if (DST >= DET - space)
						{
							if (DST - UsedDisplayWidth >= RecordStartTime)
							{
								Goto(DST - UsedDisplayWidth);
							}
							else
							{
								Goto(RecordStartTime);
								DET = FET;
							}
						}
						else
						{
							DET -= space;
						}
					}
					else
					{
						// With less than space of recording behind DET, the window collapses onto
						// RecordStartTime.
						DST = RecordStartTime;
						DET = RecordStartTime;
					}

					FST = DST;
					FET = DET;
				}
			}

			ThrowDisplayFrameEvent(forward, false, false, FST, FET);
			if (live) StartDisplay();
		}

        /// <summary>
        /// With setTimesOnly, the live, connection and position checks, the data request and the
        /// frame creation are all skipped. Only the window times change and the buffers are
        /// trimmed.
        /// </summary>
        public override void Goto(long position, bool setTimesOnly = false)
        {
            if (!setTimesOnly)
            {
                if (live) throw new ScopeClientException(ScopeClientErrorCode.SendGroupLiveMode, "GetFrame");
                if (!connected) ConnectGroup();
                if (!FixedDisplayTimes) // When in replay at the end full buffer not availbale => FixedDisplayTimes true
                {
                    if (position < RunStarttime)
                        throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange, $"position ({position}) < startTime ({RecordStartTime})");
                }
            }

            // Without connected channels, the window is left unchanged.
            if (ConnectedChannels == 0) return;
            DST = position;
            DET = position + UsedDisplayWidth;
            if (!setTimesOnly) Goto_OrderData();
            TrimDisplayBuffers(DST - maxRecordSampleTime, DET + maxRecordSampleTime);
            if (!setTimesOnly && !FixedDisplayTimes) Goto_CreateFrame(position);
        }

		/// <summary>
		/// Requests the data the window needs, never less than data_frame_width per request. A
		/// window that does not overlap the buffered range clears the buffers and reloads from DST.
		/// An overlapping window only fetches what is missing past BET or before BST.
		/// </summary>
		protected override void Goto_OrderData()
		{
			if (parent.State == ScopeClientStates.REPLY && DST < parent.StartTime)
			{
				DST = parent.StartTime;
				DET = DST + UsedDisplayWidth;
			}
			// goto datenpaket nicht enthalten
			if (DET < BST || BET < DST)
			{
				ClearDisplayBuffers();
				long orderSpace = DET - DST;
				if (orderSpace < data_frame_width) orderSpace = data_frame_width;
				OrderData(DST, DST + orderSpace);
			}
			// goto datenpaket erweitern
			else
			{
				if (DET > BET)
				{
					long orderSpace = DET - BET;
					if (orderSpace < data_frame_width) orderSpace = data_frame_width;
					if (FixedDisplayTimes && parent.State == ScopeClientStates.RECORD)
					{
						// A fixed window during recording fetches everything from BET up to
						// EndTime.
						if (EndTime > BET) OrderData(BET, EndTime);
					}
					else
					{
						OrderData(DET - orderSpace, DET);
					}
				}

				if (DST < BST)
				{
					long orderSpace = BST - DST;
					if (orderSpace < data_frame_width) orderSpace = data_frame_width;
					OrderData(DST, DST + orderSpace);
				}
			}
		}

		/// <summary>
		/// The window is redrawn with clear set, starting no earlier than RecordStartTime.
		/// </summary>
		protected virtual void Goto_CreateFrame(long position)
		{
			long space = UsedDisplayWidth;
			long position2 = position;
			if (position2 < RecordStartTime) position2 = RecordStartTime;
			ThrowDisplayFrameEvent(true, false, true, position2, position2 + space);
		}

		/// <summary>
		/// Draws the initial page ending at displayEndTime, then hands live streaming to baseGroup
		/// starting at FST. For example, an end of 5000 with width 2000 gives DST 3000. If
		/// RecordStartTime is 4000 and times are not fixed, the window becomes 4000–6000.
		/// </summary>
		internal override void StartDisplay(long displayEndTime)
		{
			if (UsedDisplayWidth < LiveDisplayWidthMinimum) throw new ScopeClientException(ScopeClientErrorCode.DisplayWidthToBig, UsedDisplayWidth);
			if (live) StopDisplay(); // close opened refresh thread
			if (!connected) ConnectGroup();
			if (DisplayBuffers.Count == 0) throw new ScopeClientException(ScopeClientErrorCode.NoElementConnected, "DisplayGroup");

			DET = displayEndTime;
			DST = DET - UsedDisplayWidth;
			// Display außerhalb der Aufnahme, Display zurück in die Aufnahme verschieben (bei variabler Bildbreite)
			if (DST < RecordStartTime && !FixedDisplayTimes)
			{
				DST = RecordStartTime;
				DET = DST + UsedDisplayWidth;
			}

			Goto(DST);
			FST = DST;
			FET = DET;
			ThrowDisplayFrameEvent(true, false, true, FST, FET);
			// The first live frame starts where the initial page ended. It is kept within EndTime,
			// BET and the base group's start time.
			FST = FET;
			FET = FST + data_frame_width;
			if (FET > EndTime)
			{
				FET = EndTime;
				FST = FET - data_frame_width;
			}

			if (FST > BET)
			{
				FST = BET;
				FET = FST + data_frame_width;
			}

            if (FST < baseGroup.StartTime) FST = baseGroup.StartTime;
            // Triggers covered by the initial page are discarded, and any that remain switch
            // stop-trigger mode on.
            while (openTriggerTimes.Count > 0 && openTriggerTimes[0] <= DET)
            {
                openTriggerTimes.RemoveAt(0);
            }

            if (openTriggerTimes.Count > 0) StopDisplayTriggerMode = true;

			baseGroup.StartDisplay(FST, data_frame_width, info_frame_time, sample_width, samples_per_frame, DisplayWidth, Preferred_send_time);
			Live = true;
        }

        protected override void ClearOpenTriggerTimes()
        {
            // Only the head of the list is checked, because AddTriggerTime appends only values
            // larger than the last entry.
            while (openTriggerTimes.Count > 0 && openTriggerTimes[0] < DST)
            {
                openTriggerTimes.RemoveAt(0);
            }
        }

        /// <summary>
        /// A trigger within data_frame_width of the last one is dropped. For example, with width
        /// 100 and last trigger 1000, 1050 is ignored and 1150 is added. In live mode, the earliest
        /// trigger at or after DST arms WaitOnTrigger.
        /// </summary>
        internal override void AddTriggerTime(long triggerReleaseTime, bool clear)
        { // Used for Overwrite
            if (IgnoreTrigger) return;

            long lastTriggerTime = triggerTime;
            if (openTriggerTimes.Count > 0) lastTriggerTime = openTriggerTimes[openTriggerTimes.Count - 1];
            if (triggerReleaseTime > lastTriggerTime + data_frame_width) openTriggerTimes.Add(triggerReleaseTime);

            if (live)
            {
                ClearOpenTriggerTimes();
                if (openTriggerTimes.Count > 0)
                {
                    StopDisplayTriggerMode = true;
                    TriggerTime = openTriggerTimes[0];
                    WaitOnTrigger = true;
                    ClearWithTrigger_StopDisplay = clear;
                }
            }
        }

		internal override void ResetTriggerTime(long triggerReleaseTime, long displayTriggerOffset, bool cleanChart)
		{
			base.ResetTriggerTime(triggerReleaseTime, displayTriggerOffset, cleanChart);
			// Falls Display nicht verändert, verschieben des gestarteten Displays
			if (cleanChart) return;
			DST = StartDisplayTriggerElapsed;
			DET = DST + UsedDisplayWidth;
		}

		#endregion Override
	}
}
