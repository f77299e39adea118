/*
 * Hosts the dispatcher's communications window: a scrolling panel of lamps and switch keys for
 * neighbours, signals, tracks and blocks, plus a conversation log, reply buttons and clocks. The
 * constructor loads the conversation text, bitmaps and the CommPanel and subscribes to its
 * CommSystem events. The caller then lays out the panel by calling LoadNeighbours, LoadSignals,
 * LoadTracks and LoadBlocks in that order, because each stores the right edge that the next one
 * starts from. When a key or lamp changes state, the matching handler answers or advances a
 * conversation, adjusts the CommSystem's Lit count and refreshes the off-screen indicators.
 * Conversation lines and reply choices arrive through CommSystem events, and a clicked reply is
 * logged and handed back to its conversation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using System.Resources;
using System.Drawing.Text;

using RenviRen.Comm;
using RenviRen.Vehicles;

using CuteClock;

using Common.Helpers;
using sim = RenviRen.Simulation;
using System.ComponentModel;

namespace RenviRen.UI
{
 public partial class CommunicationsForm : Form
 {
  /// <summary>
  /// Maximum line length handed to StringHelper.Wrap for reply button captions; the unwrapped text
  /// is kept separately for the log.
  /// </summary>
  private const int BUTTON_WRAP_LENGTH = 45;
  private const int NumColors = 5;
  /// <summary>
  /// Pixel offsets the Load methods use to place lamps and keys on the canvas. The buffers separate
  /// one group (neighbours, signals, tracks, blocks) from the next, and the spacing values separate
  /// columns within a group.
  /// </summary>
  private const int leftBuffer = 20;
  private const int topBuffer = 20;
  private const int spacing = 6;
  private const int neighboourSpacing = 10;
  private const int trackspacing = 8;
  private const int neighbour_Signal_Buffer = 15;
  private const int signal_Track_Buffer = 20;
  private const int below_top_light = 12;
  private const int light_below_switch = 15;
  private const int track_Block_Buffer = 20;
  private const int blockSpacing = 20;
  private const int track_Call_Spacing = 50;
  /// <summary>
  /// Height and outward margin of the bevelled frame that DrawBevel draws around each group.
  /// </summary>
  private int bevelBoxHeight = 108;
  private int bevelBuffer = 10;
  /// <summary>
  /// Both bevel colours have alpha 127, so the frame lines blend about half-way with the canvas
  /// colour beneath them.
  /// </summary>
  private Color BevelDark = Color.FromArgb(127, 83, 83, 83);
  private Color BevelLight = Color.FromArgb(127, 255, 255, 255);




  /// <summary>
  /// Raised by ToNoteBook with "transmitter: text" when a log line is right-clicked; nothing is
  /// sent unless a handler is attached.
  /// </summary>
  public event OnSendItemToNotebook OnSendToNotebook;
  /// <summary>
  /// Builds the window and its lamp panel but places no elements; the Load methods add them
  /// afterwards. The parent form becomes the MDI parent, whose client width later caps the form
  /// width in LoadBlocks.
  /// </summary>
  public CommunicationsForm(ResourceManager resouces, sim.Sim simulation, Form Parent)
  {
   // Must run first so the designer controls exist before they are coloured, positioned or handed
   // to CommPanel.
   InitializeComponent();
   this.MdiParent = Parent;
   this.simulation = simulation;

   //  initialise the Colours for alternating conversations bits.
   InitColours();

   // update the clock when the simulation clock changes.
   simulation.timer.onTimeChange += new TimeChange(timer_onTimeChange);

   // Both clocks draw onto clockPanel, the digital one at x 8 and the analogue one at x 160, each
   // starting from the simulation's current time.
   digiClock = new CuteDigiClock(clockPanel, simulation.timer.Now);
   digiClock.Left = 8;
   digiClock.Top = 16;

   clock = new CuteClock.CuteClock(clockPanel, simulation.timer.Now, Color.FromArgb(232, 231, 200));
   clock.Left = 160;
   clock.Top = 16;

   BackColor = Color.FromArgb(232, 231, 200);
   scrollBox.BackColor = Color.FromArgb(232, 231, 200);
   clockPanel.BackColor = Color.FromArgb(232, 231, 200);

   // The language preference selects which conversation strings LoadBits takes from the XML loaded
   // below.
   Language = (string)simulation.Prefs.PropertyValues["Language"].PropertyValue;
   fonts = new PrivateFontCollection();

   // load the conversation bits.
   communicationStrings = new XmlDataDocument();
   // The communication resource is an XML string; the same document is passed to LoadBits once the
   // panel exists.
   communicationStrings.LoadXml((string)resouces.GetObject("communication"));


   // load the canvas bitmaps.
   bitmaps = new List<Bitmap>();
   // The order of this list must match the indices table below (Down 0, Neutral 1, Up 2, Off 3, On
   // 4), so bitmaps[indices["Off"]] is the dark lamp image.
   bitmaps.Add((Bitmap)resouces.GetObject("switch_down"));
   bitmaps.Add((Bitmap)resouces.GetObject("switch_neutral"));
   bitmaps.Add((Bitmap)resouces.GetObject("switch_up"));
   bitmaps.Add((Bitmap)resouces.GetObject("light_dark"));
   bitmaps.Add((Bitmap)resouces.GetObject("light_bright"));


   // load the indices to those bitmaps.
   indices = new Dictionary<string, int>();
   indices.Add("Down", 0);
   indices.Add("Neutral", 1);
   indices.Add("Up", 2);
   indices.Add("Off", 3);
   indices.Add("On", 4);

   // the panel upon which the switches and lamps are drawn.
   panel = new CommPanel(scrollBox, new Size(3000, 150), Color.FromArgb(232, 231, 200), bitmaps, indices, simulation);
   // The form starts 3000 wide to match the canvas; LoadBlocks later narrows it to the laid-out
   // panel and the MDI parent's client area.
   this.Width = 3000;
   this.Height = 480;

   // load the conversation bits into the communication system.
   panel.commSystem.LoadBits(Language, communicationStrings);
   // These subscriptions route CommSystem output into the form: status text to the gold message
   // label, reply choices to buttons, conversation lines to the log, and terminations to
   // commSystem_conversationTerminated.
   panel.onUserMessage += new CommPanel.OnUserMessage(panel_onUserMessage);
   panel.commSystem.buttonRequested += new ButtonRequested(commSystem_buttonRequested);
   panel.commSystem.buttonRequestedWithTag += new ButtonRequestedWithTag(commSystem_buttonRequestedWithTag);
   panel.commSystem.conversationBitFloated += new ConversationBitFloated(commSystem_conversationBitFloated);
   panel.commSystem.conversationTerminated += new TerminateConversation(commSystem_conversationTerminated);

   // Reply buttons stack one per row in the right-hand pane.
   statementChooserPanel.FlowDirection = FlowDirection.TopDown;

   conversationWindow.ItemMouseHover += new ListViewItemMouseHoverEventHandler(conversationWindow_ItemMouseHover);
   // These handlers save the focused control when the splitter is pressed and give focus back on
   // release.
   splitContainer1.MouseDown += new MouseEventHandler(splitContainer_MouseDown);
   splitContainer1.MouseUp += new MouseEventHandler(splitContainer_MouseUp);


   // AutoScroll lets the scroll box scroll across the canvas once LoadBlocks sets
   // AutoScrollMinSize to the panel size.
   scrollBox.AutoScroll = true;

   Bitmap bmLeft = (Bitmap)simulation.rmSystem.GetObject("indicatorRight");
   Bitmap bmRight = (Bitmap)simulation.rmSystem.GetObject("indicatorLeft");

   // Gives callBox an image of its own size; LoadCall later makes callBox the CALL element's
   // canvas.
   callBox.Image = new Bitmap(callBox.Width, callBox.Height);

   // The indicators are children of the form, not of the scroll box, so they stay in place while
   // the canvas scrolls.
   leftIndicator.Parent = this;
   rightIndicator.Parent = this;

   leftIndicator.BackgroundImage = bmLeft;
   rightIndicator.BackgroundImage = bmRight;

   // Each indicator takes the exact size of its image.
   leftIndicator.Width = leftIndicator.BackgroundImage.Width;
   leftIndicator.Height = leftIndicator.BackgroundImage.Height;
   rightIndicator.Width = rightIndicator.BackgroundImage.Width;
   rightIndicator.Height = rightIndicator.BackgroundImage.Height;

   // The indicators sit just beside the scroll box's edges, and the anchors keep them there as the
   // form resizes.
   rightIndicator.Left = scrollBox.Left + scrollBox.Width;
   leftIndicator.Left = scrollBox.Left - bmRight.Width;

   rightIndicator.Top = 0;
   leftIndicator.Top = 0;

   rightIndicator.Anchor = AnchorStyles.Top | AnchorStyles.Right;
   leftIndicator.Anchor = AnchorStyles.Top | AnchorStyles.Left;
   commMessageWindow.BackColor = SystemColors.Window;

   // Pause and resume switch the analogue clock's caption between the localized "Paused" text and
   // an empty string.
   simulation.timer.onPause += new OnPause(timer_onPause);
   simulation.timer.onResume += new OnResume(timer_onResume);
  }

  void timer_onResume(object sender)
  {
   clock.Text = "";
  }

  void timer_onPause(object sender)
  {
   clock.Text = simulation.Loc.Get(43u, "Paused");
  }


  /// <summary>
  /// True when any lamp with waiting calls (NumWaiting above zero) starts left of the visible part
  /// of the canvas; the scan stops at the first such lamp, and keys and other element types are
  /// ignored.
  /// </summary>
  private bool ComputeLeftIndicator()
  {
   bool result = false;

   foreach (Element element in panel.elements)
   {
    if ((element.Type == Element.ElementType.Lamp) && (element.NumWaiting > 0) && OccludedLeft(element.Width, element.Location))
    {
     result = true;
     break;
    }
   }
   return result;
  }

  /// <summary>
  /// Mirror of ComputeLeftIndicator for lamps that extend past the right edge of the view.
  /// </summary>
  private bool ComputeRightIndicator()
  {
   bool result = false;

   foreach (Element element in panel.elements)
   {
    if ((element.Type == Element.ElementType.Lamp) && (element.NumWaiting > 0) && OccludedRight(element.Width, element.Location))
    {
     result = true;
     break;
    }
   }
   return result;
  }

  /// <summary>
  /// Compares only the lamp's left edge with the horizontal scroll offset; width plays no part
  /// here. With a scroll value of 200, a lamp at X 190 is occluded and one at X 200 is not.
  /// </summary>
  private bool OccludedLeft(int width, Point location)
  {
   return location.X < scrollBox.HorizontalScroll.Value;
  }

  /// <summary>
  /// A lamp is hidden on the right when its right edge passes the visible width. With scroll value
  /// 200 and a 600-wide scroll box, a 30-wide lamp at X 780 ends at 810 &gt; 800 and is occluded,
  /// while one at X 770 ends exactly at 800 and is not.
  /// </summary>
  private bool OccludedRight(int width, Point location)
  {
   return location.X + width > scrollBox.HorizontalScroll.Value + scrollBox.Width;
  }


  void conversationWindow_ItemMouseHover(object sender, ListViewItemMouseHoverEventArgs e)
  {
   currentItem = e.Item;
  }


  /// <summary>
  /// Five pastel backgrounds for the channel and transmitter cells. Each log line stores the index
  /// current when it was added, and keys returning to neutral advance the index, so successive
  /// exchanges alternate colour.
  /// </summary>
  private void InitColours()
  {
   Colors = new Color[NumColors];
   Colors[0] = Color.FromArgb(204, 205, 244);
   Colors[1] = Color.FromArgb(186, 240, 174);
   Colors[2] = Color.FromArgb(241, 242, 182);
   Colors[3] = Color.FromArgb(175, 239, 238);
   Colors[4] = Color.FromArgb(255, 218, 193);

   CurrentColor = 0;
  }

  /// <summary>
  /// Shows CommPanel's user message in the gold label and hides the label when the message is
  /// empty.
  /// </summary>
  private void panel_onUserMessage(string message)
  {
   this.message.Text = message;
   this.message.Visible = message.Length > 0;
  }

  public string Language
  {
   get
   {
    return langID;
   }
   set
   {
    langID = value;
   }
  }


  int currentColor;
  /// <summary>
  /// Index into Colors. Setting NumColors or more wraps to 0, so incrementing from 4 gives 0; any
  /// value below NumColors is stored as given.
  /// </summary>
  public int CurrentColor
  {
   get
   {
    return currentColor;
   }
   set
   {
    if (value >= NumColors)
    {
     currentColor = 0;
    }
    else
    {
     currentColor = value;
    }
   }
  }

  /// <summary>
  /// Inserts the line at index 0, so the newest exchange sits at the top of the log. The item's Tag
  /// records the current colour index, which DrawSubItem reads back; bgColor only colours the
  /// single-line message box, which shows the latest text.
  /// </summary>
  public void AddConversationBit(string channel, string transmitter, string text, Color bgColor)
  {
   conversationWindow.SuspendLayout();
   ListViewItem i = new ListViewItem(channel);
   i.Tag = CurrentColor;
   i.SubItems.Add(new ListViewItem.ListViewSubItem(i, transmitter));
   i.SubItems.Add(new ListViewItem.ListViewSubItem(i, text));
   conversationWindow.Items.Insert(0, i);
   conversationWindow.ResumeLayout();
   conversationWindow.PerformLayout();
   commMessageWindow.BackColor = bgColor;
   commMessageWindow.Text = text;
  }

  public void AddButton(string name, int nextState, CommConversation conversation)
  {
   AddCommButton(name, nextState, conversation, null);
  }

  public void AddButtonWithTag(string buttonID, int nextState, CommConversation conversation, string tag)
  {
   AddCommButton(buttonID, nextState, conversation, tag);
  }

  /// <summary>
  /// Builds one reply choice. NextState, Conversation and the optional Tag (a consist ID, read in
  /// button_Click) travel with the button, so a click can advance the right conversation. The
  /// caption is wrapped for display while UnWrappedText keeps the original for the log.
  /// </summary>
  private void AddCommButton(string buttonID, int nextState, CommConversation conversation, string tag)
  {
   CommButton button = new CommButton();

   button.Tag = tag;
   button.NextState = nextState;
   button.Conversation = conversation;
   button.Padding = new Padding(5);
   button.FlatStyle = FlatStyle.Standard;
   button.BackColor = SystemColors.ButtonFace;

   Graphics gr = Graphics.FromHwndInternal(button.Handle);
   button.AutoEllipsis = false;
   button.AutoSize = true;
   button.TextAlign = ContentAlignment.MiddleLeft;

   button.Text = StringHelper.Wrap(buttonID, BUTTON_WRAP_LENGTH);
   button.UnWrappedText = buttonID;
   button.Click += new EventHandler(button_Click);
   statementChooserPanel.Controls.Add(button);
  }

  /// <summary>
  /// Removes every reply button; called when a lamp goes off and after a reply is chosen.
  /// </summary>
  private void ClearButtons()
  {
   statementChooserPanel.Controls.Clear();
  }

  /// <summary>
  /// Lays out one column per neighbour from leftBuffer: a lamp named with "_BULB" appended at the
  /// top and a neighbour key below it, with the lamp registered as the name's CommSystem end point.
  /// Column i starts at leftBuffer + (bitmap width + 10) * i, so with 40-pixel bitmaps the third
  /// neighbour starts at 20 + 50 * 2 = 120. Afterwards neighbourLeft holds the x just past the last
  /// column, where LoadSignals starts.
  /// </summary>
  internal void LoadNeighbours(List<String> list)
  {
   int i = 0;
   Element bulb, signal;

   foreach (string name in list)
   {
    bulb = new Element(name + "_BULB", Element.ElementType.Lamp, Element.ElementState.Off, new Point(leftBuffer + (bitmaps[indices["Off"]].Width + neighboourSpacing) * i, topBuffer));
    signal = new Element(name, Element.ElementType.Neighbour, Element.ElementState.Neutral,
     new Point(leftBuffer + (bitmaps[indices["Down"]].Width + neighboourSpacing) * i, topBuffer + bitmaps[indices["Off"]].Height + below_top_light));

    bulb.onElementStateChange += new Element.OnElementStateChange(elementNeighbour_onElementStateChange);
    signal.onElementStateChange += new Element.OnElementStateChange(elementNeighbour_onElementStateChange);

    // Top links the key to its lamp; the key's handler uses this link to answer or place calls.
    signal.Top = bulb;
    bulb.Width = bitmaps[indices["Off"]].Width;
    panel.AddElement(bulb);
    panel.AddElement(signal);

    signal.Simulation = simulation;
    panel.commSystem.AddEndPoint(name, bulb);
    i++;
   }

   neighbourLeft = leftBuffer + (bitmaps[indices["Down"]].Width + neighboourSpacing) * i;

   // Frames the whole neighbour group, bevelBoxHeight tall, starting at the group's top-left
   // corner.
   DrawBevel(leftBuffer, topBuffer, bitmaps[indices["Down"]].Width * i + neighboourSpacing, bevelBoxHeight, bevelBuffer);
  }

  /// <summary>
  /// Outlines a rectangle on the panel canvas image with a dark line, then a light line one pixel
  /// away, giving an etched frame. The frame runs from bevelBuffer left of and above (left, top) to
  /// 2 * bevelBuffer past the right and bottom: for left 20, top 20, width 100, height 108 and
  /// buffer 10, the dark top edge runs from (10, 10) to (140, 10) and the bottom edge lies at y
  /// 148.
  /// </summary>
  private void DrawBevel(int left, int top, int width, int height, int bevelBuffer)
  {
   Graphics gr = Graphics.FromImage(panel.canvas.Image);
   Pen dark = new Pen(BevelDark);
   Pen light = new Pen(BevelLight);

   gr.DrawLine(dark, new Point(left - bevelBuffer, top - bevelBuffer), new Point(left + 2 * bevelBuffer + width, top - bevelBuffer));
   gr.DrawLine(dark, new Point(left - bevelBuffer, top - bevelBuffer), new Point(left - bevelBuffer, top + 2 * bevelBuffer + height));
   gr.DrawLine(dark, new Point(left + 2 * bevelBuffer + width, top - bevelBuffer), new Point(left + 2 * bevelBuffer + width, top + height + 2 * bevelBuffer));
   gr.DrawLine(dark, new Point(left - bevelBuffer, top + 2 * bevelBuffer + height), new Point(left + 2 * bevelBuffer + width, top + 2 * bevelBuffer + height));

   gr.DrawLine(light, new Point(left - bevelBuffer + 1, top - bevelBuffer + 1), new Point(left + 2 * bevelBuffer + width - 1, top - bevelBuffer + 1));
   gr.DrawLine(light, new Point(left - bevelBuffer + 1, top - bevelBuffer + 1), new Point(left - bevelBuffer + 1, top + 2 * bevelBuffer + height - 1));
   gr.DrawLine(light, new Point(left + 2 * bevelBuffer + width + 1, top - bevelBuffer), new Point(left + 2 * bevelBuffer + width + 1, top + height + 2 * bevelBuffer));
   gr.DrawLine(light, new Point(left - bevelBuffer, top + 2 * bevelBuffer + height + 1), new Point(left + 2 * bevelBuffer + width, top + 2 * bevelBuffer + height + 1));

   // The canvas image changed outside normal painting, so the panel is invalidated to show the new
   // lines.
   panel.Invalidate();
   gr.Dispose();
  }

  /// <summary>
  /// Lays out signals two names per column, starting neighbour_Signal_Buffer right of
  /// neighbourLeft, so LoadNeighbours must have run first. Names at positions i and i+1 share one
  /// key with an upper and a lower lamp; a final odd name gets a single-faced key plus a lamp named
  /// "unused" in the lower slot. Column x is (width + spacing) * i / 2 with even i, so entries 0, 2
  /// and 4 fall in columns 0, 1 and 2.
  /// </summary>
  internal void LoadSignals(List<String> list)
  {
   //  Neighbour elements are drawn above signals.

   for (int i = 0; i < list.Count; i++)
   {
    string signalName = list[i];

    // With three names, entries 0 and 1 share column 0 and entry 2 takes this branch in column 1.
    if ((list.Count % 2 != 0) && (i == list.Count - 1)) // odd number of signals and this is the last.
    {                                                   // only single face signals valid in odd number.
     Element bulb = new Element(signalName + "_BULB", Element.ElementType.Lamp, Element.ElementState.Off,
      new Point(neighbourLeft + neighbour_Signal_Buffer + (bitmaps[indices["Off"]].Width + spacing) * i / 2, topBuffer));
     bulb.onElementStateChange += new Element.OnElementStateChange(elementSignal_onElementStateChange);

     panel.AddElement(bulb);


     Element up = new Element(signalName, Element.ElementType.Signal, Element.ElementState.Neutral,
      new Point(neighbourLeft + neighbour_Signal_Buffer + (bitmaps[indices["Down"]].Width + spacing) * i / 2, topBuffer + bitmaps[indices["Off"]].Height + below_top_light));

     panel.AddElement(up);
     up.onElementStateChange += new Element.OnElementStateChange(elementSignal_onElementStateChange);
     // This lamp only fills the lower slot: it is neither registered with CommSystem nor linked as
     // the key's Bottom.
     Element unused = new Element("unused", Element.ElementType.Lamp, Element.ElementState.Off,
      new Point(neighbourLeft + neighbour_Signal_Buffer + (bitmaps[indices["Off"]].Width + spacing) * i / 2, topBuffer + bitmaps[indices["Off"]].Height+bitmaps[indices["Down"]].Height+light_below_switch));
     panel.AddElement(unused);
     unused.onElementStateChange += new Element.OnElementStateChange(elementSignal_onElementStateChange);

     up.Top = bulb;
     panel.commSystem.AddEndPoint(signalName, bulb);

    }
    else  // doubled face signal.
    {
     // The partner name is the next entry; the i++ at the end of this branch skips it so it is not
     // laid out a second time.
     string down = list[i + 1];

     Element bulbUp = new Element(signalName + "_BULB", Element.ElementType.Lamp, Element.ElementState.Off,
      new Point(neighbourLeft + neighbour_Signal_Buffer + (bitmaps[indices["Off"]].Width + spacing) * i / 2, topBuffer));

     Element bulbDown = new Element(down + "_BULB", Element.ElementType.Lamp, Element.ElementState.Off,
      new Point(neighbourLeft + neighbour_Signal_Buffer + (bitmaps[indices["Off"]].Width + spacing) * i / 2, topBuffer + bitmaps[indices["Off"]].Height + bitmaps[indices["Down"]].Height + light_below_switch));

     bulbUp.onElementStateChange += new Element.OnElementStateChange(elementSignal_onElementStateChange);
     bulbDown.onElementStateChange += new Element.OnElementStateChange(elementSignal_onElementStateChange);


     panel.AddElement(bulbUp);
     panel.AddElement(bulbDown);



     // The two-name constructor gives this key both faces; Up answers bulbUp through Top and Down
     // answers bulbDown through Bottom in the signal handler.
     Element up = new Element(signalName, down, Element.ElementType.Signal, Element.ElementState.Neutral,
      new Point(neighbourLeft + neighbour_Signal_Buffer + (bitmaps[indices["Down"]].Width + spacing) * i / 2, topBuffer + bitmaps[indices["Off"]].Height + below_top_light));
     up.onElementStateChange += new Element.OnElementStateChange(elementSignal_onElementStateChange);

     up.Top = bulbUp;
     up.Bottom = bulbDown;

     panel.AddElement(up);
     bulbUp.Width = bitmaps[indices["Off"]].Width;
     bulbDown.Width = bitmaps[indices["Off"]].Width;
     // Each name is registered with its own lamp as end point.
     panel.commSystem.AddEndPoint(signalName, bulbUp);
     panel.commSystem.AddEndPoint(down, bulbDown);
     i++;
    }
   }
   // signalLeft is the start plus (key width + spacing) * (Count - 1) / 2 plus one key width. With
   // 5 signals and 40-pixel keys, 46 * 4 / 2 = 92, so it is neighbourLeft + 15 + 92 + 40, the
   // right edge of the third column.
   signalLeft = (neighbourLeft + neighbour_Signal_Buffer + (bitmaps[indices["Down"]].Width + spacing) * (list.Count - 1) / 2) + bitmaps[indices["Down"]].Width;

   DrawBevel(neighbourLeft + neighbour_Signal_Buffer, topBuffer,
    (bitmaps[indices["Down"]].Width + spacing) * (list.Count - 1) / 2 + bitmaps[indices["Down"]].Width - neighbour_Signal_Buffer, bevelBoxHeight, bevelBuffer);
  }

  /// <summary>
  /// Same pairing scheme as LoadSignals, started signal_Track_Buffer right of signalLeft with
  /// trackspacing between columns, so LoadSignals must run first; it leaves trackLeft for
  /// LoadBlocks. Track keys and lamps report to elementTrack_onElementStateChange.
  /// </summary>
  internal void LoadTracks(List<string> list)
  {
   //  Signal elements are drawn above tracks.

   for (int i = 0; i < list.Count; i++)
   {
    string trackName = list[i];

    if ((list.Count % 2 != 0) && (i == list.Count - 1)) // odd number of tracks and this is the last.
    {                                                   // only single face tracks valid in odd number.
     Element bulb = new Element(trackName + "_BULB", Element.ElementType.Lamp, Element.ElementState.Off,
      new Point(signalLeft + signal_Track_Buffer + (bitmaps[indices["Off"]].Width + trackspacing) * i / 2, topBuffer));

     bulb.onElementStateChange += new Element.OnElementStateChange(elementTrack_onElementStateChange);

     panel.AddElement(bulb);


     Element up = new Element(trackName, Element.ElementType.Track, Element.ElementState.Neutral,
      new Point(signalLeft + signal_Track_Buffer + (bitmaps[indices["Down"]].Width + trackspacing) * i / 2, topBuffer + bitmaps[indices["Off"]].Height + below_top_light));

     up.onElementStateChange += new Element.OnElementStateChange(elementTrack_onElementStateChange);
     panel.AddElement(up);
     Element unused = new Element("unused", Element.ElementType.Lamp, Element.ElementState.Off,
      new Point(signalLeft + signal_Track_Buffer + (bitmaps[indices["Off"]].Width + trackspacing) * i / 2, topBuffer + bitmaps[indices["Off"]].Height + bitmaps[indices["Down"]].Height + light_below_switch));

     unused.onElementStateChange += new Element.OnElementStateChange(elementTrack_onElementStateChange);
     panel.AddElement(unused);

     up.Top = bulb;
     panel.commSystem.AddEndPoint(trackName, bulb);

    }
    else  // doubled face track.
    {
     // As for signals, the partner is the next entry and the i++ below skips it.
     string down = list[i + 1];

     Element bulbUp = new Element(trackName + "_BULB", Element.ElementType.Lamp, Element.ElementState.Off,
      new Point(signalLeft + signal_Track_Buffer + (bitmaps[indices["Off"]].Width + trackspacing) * i / 2, topBuffer));
     bulbUp.onElementStateChange += new Element.OnElementStateChange(elementTrack_onElementStateChange);
     panel.AddElement(bulbUp);

     Element up = new Element(trackName, down, Element.ElementType.Track, Element.ElementState.Neutral,
      new Point(signalLeft + signal_Track_Buffer + (bitmaps[indices["Down"]].Width + trackspacing) * i / 2, topBuffer + bitmaps[indices["Off"]].Height + below_top_light));

     up.onElementStateChange += new Element.OnElementStateChange(elementTrack_onElementStateChange);
     panel.AddElement(up);
     Element bulbDown = new Element(down + "_BULB", Element.ElementType.Lamp, Element.ElementState.Off,
      new Point(signalLeft + signal_Track_Buffer + (bitmaps[indices["Off"]].Width + trackspacing) * i / 2, topBuffer + bitmaps[indices["Off"]].Height + bitmaps[indices["Down"]].Height + light_below_switch));

     bulbDown.onElementStateChange += new Element.OnElementStateChange(elementTrack_onElementStateChange);
     panel.AddElement(bulbDown);

     up.Top = bulbUp;
     up.Bottom = bulbDown;

     bulbUp.Width = bitmaps[indices["Off"]].Width;
     bulbDown.Width = bitmaps[indices["Off"]].Width;
     panel.commSystem.AddEndPoint(trackName, bulbUp);
     panel.commSystem.AddEndPoint(down, bulbDown);


     i++;
    }
   }
   // Computed like signalLeft, with trackspacing in place of spacing.
   trackLeft = (signalLeft + signal_Track_Buffer + (bitmaps[indices["Down"]].Width + trackspacing) * (list.Count - 1) / 2) + bitmaps[indices["Down"]].Width;

   DrawBevel(signalLeft + signal_Track_Buffer, topBuffer,
    (bitmaps[indices["Down"]].Width + trackspacing) * (list.Count - 1) / 2 + bitmaps[indices["Down"]].Width - signal_Track_Buffer, bevelBoxHeight, bevelBuffer);
  }

  /// <summary>
  /// Last layout step. Pairs block names as LoadSignals does, started track_Block_Buffer right of
  /// trackLeft, then sizes the canvas, the scroll range and the form to the finished layout.
  /// </summary>
  internal void LoadBlocks(List<string> list)
  {

   for (int i = 0; i < list.Count; i++)
   {
    string blockName = list[i];

    if ((list.Count % 2 != 0) && (i == list.Count - 1)) // odd number of blocks and this is the last.
    {                                                   // only single face blocks valid in odd number.
     Element bulb = new Element(blockName + "_BULB", Element.ElementType.Lamp, Element.ElementState.Off,
      new Point(trackLeft + track_Block_Buffer + (bitmaps[indices["Off"]].Width + blockSpacing) * i / 2, topBuffer));

     panel.AddElement(bulb);


     Element up = new Element(blockName, Element.ElementType.Block, Element.ElementState.Neutral,
     new Point(trackLeft + track_Block_Buffer + (bitmaps[indices["Down"]].Width + blockSpacing) * i / 2, topBuffer + bitmaps[indices["Off"]].Height + below_top_light));


     panel.AddElement(up);
     Element unused = new Element("unused", Element.ElementType.Lamp, Element.ElementState.Off,
      new Point(trackLeft + track_Block_Buffer + (bitmaps[indices["Off"]].Width + blockSpacing) * i / 2, topBuffer + bitmaps[indices["Off"]].Height+bitmaps[indices["Down"]].Height+light_below_switch));


     panel.AddElement(unused);

     up.onElementStateChange += new Element.OnElementStateChange(elementBlock_onElementStateChange);
     unused.onElementStateChange += new Element.OnElementStateChange(elementBlock_onElementStateChange);
     bulb.onElementStateChange += new Element.OnElementStateChange(elementBlock_onElementStateChange);
     up.Top = bulb;
     bulb.Width = bitmaps[indices["Off"]].Width;
     unused.Width = bitmaps[indices["Off"]].Width;
     panel.commSystem.AddEndPoint(blockName, bulb);

    }
    else  // doubled face block.
    {
     string down = list[i + 1];

     Element bulbUp = new Element(blockName + "_BULB", Element.ElementType.Lamp, Element.ElementState.Off,
      new Point(trackLeft + track_Block_Buffer + (bitmaps[indices["Off"]].Width + blockSpacing) * i / 2, topBuffer));


     panel.AddElement(bulbUp);

     Element up = new Element(blockName, down, Element.ElementType.Block, Element.ElementState.Neutral,
      new Point(trackLeft + track_Block_Buffer + (bitmaps[indices["Down"]].Width + blockSpacing) * i / 2, topBuffer + bitmaps[indices["Off"]].Height + below_top_light));


     panel.AddElement(up);

     Element bulbDown = new Element(down + "_BULB", Element.ElementType.Lamp, Element.ElementState.Off,
      new Point(trackLeft + track_Block_Buffer + (bitmaps[indices["Off"]].Width + blockSpacing) * i / 2, topBuffer + bitmaps[indices["Off"]].Height + bitmaps[indices["Down"]].Height + light_below_switch));


     panel.AddElement(bulbDown);

     bulbUp.onElementStateChange += new Element.OnElementStateChange(elementBlock_onElementStateChange);
     up.onElementStateChange += new Element.OnElementStateChange(elementBlock_onElementStateChange);
     bulbDown.onElementStateChange += new Element.OnElementStateChange(elementBlock_onElementStateChange);

     up.Top = bulbUp;
     up.Bottom = bulbDown;

     panel.commSystem.AddEndPoint(blockName, bulbUp);
     panel.commSystem.AddEndPoint(down, bulbDown);

     i++;
    }
   }

   // The block frame is shifted half a bevelBuffer left of the first block column.
   DrawBevel(trackLeft + track_Block_Buffer - bevelBuffer / 2, topBuffer,
      (bitmaps[indices["Down"]].Width + blockSpacing) * (list.Count - 1) / 2 + bitmaps[indices["Down"]].Width, bevelBoxHeight, bevelBuffer);

   // rightMost is the right edge of the block group plus room for the frame's right margin.
   rightMost = trackLeft + track_Block_Buffer + bevelBuffer / 2 + (bitmaps[indices["Down"]].Width + blockSpacing) * (list.Count - 1) / 2 + bitmaps[indices["Down"]].Width + 2 * bevelBuffer;

   // With AutoScrollMinSize equal to the panel size, the scroll box's horizontal range covers the
   // whole laid-out width.
   panel.Width = rightMost;
   scrollBox.AutoScrollMinSize = panel.Size;

   // The form grows to fit the canvas plus 90 pixels, but no wider than the MDI parent's client
   // area, less the resize borders on both sides. With a 1200-wide client area and a 1500-wide
   // panel, the form becomes 1200 minus twice the border thickness.
   Width = System.Math.Min(MdiParent.ClientSize.Width, scrollBox.Left + panel.Width + 90) - 2 * SystemInformation.HorizontalResizeBorderThickness;
  }

  /// <summary>
  /// Creates the CALL key at the key-row height and points its canvas at callBox, outside the
  /// scrolling panel; callBox's mouse handlers press and release it.
  /// </summary>
  internal void LoadCall()
  {
   CallElement = new Element("CALL", Element.ElementType.Call, Element.ElementState.Neutral,
    new Point(neighboourSpacing, topBuffer + bitmaps[indices["Off"]].Height + below_top_light));

   CallElement.onElementStateChange += new Element.OnElementStateChange(call_onElementStateChange);
   CallElement.canvas = callBox;
   panel.AddElement(CallElement);
  }

  /// <summary>
  /// Serves both the neighbour keys and their lamps, since LoadNeighbours wires both to it; the
  /// branch taken depends on the sender's new State.
  /// </summary>
  void elementNeighbour_onElementStateChange(object sender, EventArgs e, Element.ElementState PreviousState)
  {
   Element element = (Element)sender;

   if (element.State == Element.ElementState.Up)
   {
    // Throwing the key Up answers the lamp's waiting conversation if there is one; otherwise the
    // dispatcher places a call to the neighbour.
    simulation.soundManager.Play("SwitchKeyNonNeutral");
    if (element.Top != null)
    {
     if (element.Top.Conversation != null)
     {
      element.Top.Conversation.Pickup();
      panel.commSystem.Lit--;
     }
     else
     {
      element.Top.State = Element.ElementState.On;
      panel.commSystem.Lit--;
      // Both display names are the localized "Dispatcher" followed by the neighbour name; the
      // macros supply the THISBOX and NEIGHBOUR values for the conversation.
      element.Top.OutGoing = new CommConversation(CommConversation.ConversationType.DispatcherCallsNeighbour, Loc.Get(0u, "Dispatcher") + " " + element.Name, Loc.Get(0u, "Dispatcher") + " " + element.Name, simulation);
      element.Top.OutGoing.macros = new Dictionary<string, string>();
      element.Top.OutGoing.macros.Add("THISBOX", simulation.ThisBox);
      element.Top.OutGoing.macros.Add("NEIGHBOUR", element.Name);
      // ALTERNATIVE is "SPAWN_" plus the upper-cased neighbour name plus "_0", so a neighbour
      // named "North" gives "SPAWN_NORTH_0". The same string is looked up as a track just below,
      // and again when the call returns Proceed, Cancel or Ack.
      element.Top.OutGoing.macros.Add("ALTERNATIVE", "SPAWN_" + element.Name.ToUpper() + "_0");

      Track alternative = simulation.TrackByDescription("SPAWN_" + element.Name.ToUpper() + "_0");

      // the alternative is only offered while spawning on it is still enabled.
      if (!alternative.SpawningDisabled)
      {
       element.Top.OutGoing.Option = true;
      }
      else
      {
       element.Top.OutGoing.Option = false;
      }
      // The neighbour name travels as the conversation tag, so OutGoing_OnResultSenderTag can find
      // the neighbour's tracks for Allow and AllowAlternative.
      string tag = element.Name;
      element.Top.OutGoing.Tag = tag;
      element.Top.OutGoing.OnResultSenderTag +=new CommConversation.CommConversationResultWithSenderAndTag(OutGoing_OnResultSenderTag);
      element.Top.OutGoing.StartPointName = element.Name;
      // CallingOut marks this as a dispatcher-initiated call before CallOut starts it.
      element.Top.OutGoing.CallingOut = true;
      //  pass dispatcher as the transceiver, even though he wont get used.
      element.Top.OutGoing.CallOut(element.Name, CommSystem.Transceivers.Dispatcher, CommSystem.Transceivers.Dispatcher);
     }
    }
   }
   // Back to Neutral: from Down this stops the ringing loop; from Up it plays the key sound, moves
   // the lamp's conversation on and advances the log colour.
   if (element.State == Element.ElementState.Neutral)
   {
    if (PreviousState == Element.ElementState.Down)
    {
     simulation.soundManager.Kill("Call");
    }
    else if (PreviousState == Element.ElementState.Up)
    {
     simulation.soundManager.Play("SwitchKeyNeutral");
     // Returning the key from Up ends any call this key placed and clears OutGoing. The next
     // throw then starts a fresh outgoing call rather than reusing the finished one.
     if (element.Top.OutGoing != null)
     {
      element.Top.OutGoing.Terminate();
      element.Top.OutGoing = null;
     }
     element.Top.TriggerNext();
     CurrentColor++;
    }

   }
   // Lamp events arrive here too: On counts another lit lamp in Lit, and both On and Off refresh
   // the edge indicators.
   if (element.State == Element.ElementState.Off)
   {
    ClearButtons();
    LightChange();
   }
   if (element.State == Element.ElementState.On)
   {
    panel.commSystem.Lit++;
    LightChange();
   }
  }

  /// <summary>
  /// Applies the outcome of an outgoing neighbour call. The tag is the neighbour name set when the
  /// call was placed, and the ALTERNATIVE macro names that neighbour's "_0" spawn track. Proceed,
  /// Cancel and Ack act on that one track; Allow and AllowAlternative act on every track of the
  /// neighbour whose description ends in "_0".
  /// </summary>
  void OutGoing_OnResultSenderTag(CommConversation conversation, CommConversation.CommResult result, object tag)
  {
   // This shifts tracks into wrong line working infrastructure.
   // "result" might go to these outcomes:
   //    Proceed:  (Wrong line working) the alternative track's section is set against the spawn direction.
   //    Cancel:  (Wrong line working) this disables the wrong-line working.
   //    Allow:  (Cessation of trains) spawning on the neighbour's alternative tracks is disabled.
   //    AllowAlternative:  spawning on the neighbour's alternative tracks is enabled again.
   //    Ack:  (Direction change) the section beyond the alternative track is turned against the spawn direction.
   //    Any other result leaves things the way they are.
   if (result == CommConversation.CommResult.Ack)
   {
    // Ack: with SpawnDirection Left the next section gets Right; with any other spawn direction it
    // gets Left.
    Track alternative = simulation.TrackByDescription(conversation.macros["ALTERNATIVE"]);
    alternative.NextSection(alternative.SpawnDirection).DirectionFlag = (alternative.SpawnDirection == Direction.Left) ? Direction.Right : Direction.Left;
   }
   if (result == CommConversation.CommResult.Proceed)
   {
    Track alternative = simulation.TrackByDescription(conversation.macros["ALTERNATIVE"]);
    // Proceed picks the alternative's own section on the spawn side (Right if SpawnDirection is
    // Right, otherwise Left), gives it the opposite direction and marks wrong-line working active.
    Direction firstTrack = Direction.Left;
    if (alternative.SpawnDirection == Direction.Right)
    {
     firstTrack = Direction.Right;
    }
    Section originalSection = alternative.Section(firstTrack == Direction.Right ? Vehicles.Direction.Right : Vehicles.Direction.Left);
    Direction directionOfOriginalSection = Direction.Left;
    if (alternative.SpawnDirection == Direction.Left)
    {
     directionOfOriginalSection = Direction.Right;
    }
    originalSection.DirectionFlag = directionOfOriginalSection;
    alternative.WrongLineWorkingIsActive = true;

   }
   if (result == CommConversation.CommResult.Cancel)
   {
    // Cancel clears wrong-line working and resets the next section in the spawn direction to
    // Neutral.
    Track alternative = simulation.TrackByDescription(conversation.macros["ALTERNATIVE"]); ;

    alternative.WrongLineWorkingIsActive = false;
    Section originalSection = alternative.NextSection(alternative.SpawnDirection);
    originalSection.DirectionFlag = Direction.Neutral;
   }
   if (result == CommConversation.CommResult.Allow)
   {
    // The tag is cast back to the neighbour name set when the call was placed.
    List<Track> neighbourTracks = simulation.NeighbourTracks((string)tag);
    foreach (Track element in neighbourTracks)
    {
     if (element.Description.EndsWith("_0"))
     {
      element.SpawningDisabled = true;
     }
    }
   }
   if (result == CommConversation.CommResult.AllowAlternative)
   {
    List<Track> neighbourTracks = simulation.NeighbourTracks((string)tag);
    foreach (Track element in neighbourTracks)
    {
     if (element.Description.EndsWith("_0"))
     {
      element.SpawningDisabled = false;
     }
    }
   }
  }

  /// <summary>
  /// The CALL key: a throw either way starts the looping call sound and answers the conversation at
  /// the front of the Outgoing queue. Handled stops a second throw from picking up the same
  /// conversation while it stays at the front.
  /// </summary>
  void call_onElementStateChange(object sender, EventArgs e, Element.ElementState PreviousState)
  {
   Element element = (Element)sender;

   if ((element.State == Element.ElementState.Down) || (element.State == Element.ElementState.Up))
   {
    simulation.soundManager.PlayLoop("Call");
    if (panel.commSystem.Outgoing.Count > 0)
    {
     CommConversation conve = panel.commSystem.Outgoing.Peek();
     if (!conve.Handled)
     {
      conve.Handled = true;
      conve.Pickup();
     }
    }
   }
   // Returning to Neutral after a throw stops the loop; any other return to Neutral only plays the
   // key sound.
   if (element.State == Element.ElementState.Neutral)
   {
    if ((PreviousState == Element.ElementState.Down) || (PreviousState == Element.ElementState.Up))
    {
     simulation.soundManager.Kill("Call");
    }
    else
    {
     simulation.soundManager.Play("SwitchKeyNeutral");
    }
   }
  }

  /// <summary>
  /// Signal keys and lamps share this handler; the track and block handlers below repeat the same
  /// steps for their own elements.
  /// </summary>
  void elementSignal_onElementStateChange(object sender, EventArgs e, Element.ElementState PreviousState)
  {
   Element element = (Element)sender;

   // Up answers the upper lamp's call and Down the lower lamp's. Each answer decrements Lit,
   // while a lamp turning On increments it.
   if (element.State == Element.ElementState.Up)
   {
    simulation.soundManager.Play("SwitchKeyNonNeutral");
    if (element.Top != null)
    {
     if (element.Top.Conversation != null)
     {
      element.Top.Conversation.Pickup();
      panel.commSystem.Lit--;
     }
    }
   }
   if (element.State == Element.ElementState.Down)
   {
    simulation.soundManager.Play("SwitchKeyNonNeutral");
    if (element.Bottom != null)
    {
     if (element.Bottom.Conversation != null)
     {
      element.Bottom.Conversation.Pickup();
      panel.commSystem.Lit--;
     }
    }
   }
   if (element.State == Element.ElementState.Neutral)
   {
    simulation.soundManager.Play("SwitchKeyNeutral");
    // Returning from Down moves the lower face's conversation on; returning from Up moves the
    // upper face's on.
    if ((PreviousState == Element.ElementState.Down) && (element.Bottom != null))
    {
     element.Bottom.TriggerNext();
    }
    else if (PreviousState == Element.ElementState.Up)
    {
     element.Top.TriggerNext();
    }
    // Advancing CurrentColor gives the next exchange the next pastel, wrapping after the fifth.
    CurrentColor++;
   }

   // A lamp going off discards reply buttons left from the conversation that ended and refreshes
   // the off-screen indicators.
   if (element.State == Element.ElementState.Off)
   {
    ClearButtons();
    LightChange();
   }
   if (element.State == Element.ElementState.On)
   {
    panel.commSystem.Lit++;
    LightChange();
   }
  }

  /// <summary>
  /// Same steps as the signal handler, for the keys and lamps LoadTracks creates.
  /// </summary>
  void elementTrack_onElementStateChange(object sender, EventArgs e, Element.ElementState PreviousState)
  {
   Element element = (Element)sender;

   if (element.State == Element.ElementState.Up)
   {
    simulation.soundManager.Play("SwitchKeyNonNeutral");
    if (element.Top != null)
    {
     if (element.Top.Conversation != null)
     {
      element.Top.Conversation.Pickup();
      panel.commSystem.Lit--;
     }
    }
   }
   if (element.State == Element.ElementState.Down)
   {
    simulation.soundManager.Play("SwitchKeyNonNeutral");
    if (element.Bottom != null)
    {
     if (element.Bottom.Conversation != null)
     {
      element.Bottom.Conversation.Pickup();
      panel.commSystem.Lit--;
     }
    }
   }
   if (element.State == Element.ElementState.Neutral)
   {
    simulation.soundManager.Play("SwitchKeyNeutral");
    if ((PreviousState == Element.ElementState.Down) && (element.Bottom != null))
    {
     element.Bottom.TriggerNext();

    }
    else if (PreviousState == Element.ElementState.Up)
    {
     element.Top.TriggerNext();
    }

    CurrentColor++;
   }

   if (element.State == Element.ElementState.Off)
   {
    ClearButtons();
    LightChange();
   }
   if (element.State == Element.ElementState.On)
   {
    panel.commSystem.Lit++;
    LightChange();
   }
  }

  /// <summary>
  /// Same steps again, for the block keys and lamps LoadBlocks creates.
  /// </summary>
  void elementBlock_onElementStateChange(object sender, EventArgs e, Element.ElementState PreviousState)
  {
   Element element = (Element)sender;

   if (element.State == Element.ElementState.Up)
   {
    simulation.soundManager.Play("SwitchKeyNonNeutral");
    if (element.Top != null)
    {
     if (element.Top.Conversation != null)
     {
      element.Top.Conversation.Pickup();
      panel.commSystem.Lit--;
     }
    }
   }
   if (element.State == Element.ElementState.Down)
   {
    simulation.soundManager.Play("SwitchKeyNonNeutral");
    if (element.Bottom != null)
    {
     if (element.Bottom.Conversation != null)
     {
      element.Bottom.Conversation.Pickup();
      panel.commSystem.Lit--;
     }
    }
   }
   if (element.State == Element.ElementState.Neutral)
   {
    simulation.soundManager.Play("SwitchKeyNeutral");
    if ((PreviousState == Element.ElementState.Down) && (element.Bottom != null))
    {
     element.Bottom.TriggerNext();
    }
    else if (PreviousState == Element.ElementState.Up)
    {
     element.Top.TriggerNext();
    }
    CurrentColor++;
   }

   if (element.State == Element.ElementState.Off)
   {
    ClearButtons();
    LightChange();
   }
   if (element.State == Element.ElementState.On)
   {
    panel.commSystem.Lit++;
    LightChange();
   }
  }

  /// <summary>
  /// Recomputes both edge indicators; called on lamp changes, while scrolling and when the scroll
  /// box resizes.
  /// </summary>
  void LightChange()
  {
   leftIndicator.Visible = ComputeLeftIndicator();
   rightIndicator.Visible = ComputeRightIndicator();
  }

  int updateCount = 0;
  /// <summary>
  /// The digital clock updates on every tick, the analogue clock only once every SpeedMultiplier
  /// ticks. With SpeedMultiplier 4, updateCount runs 0, 1, 2, 3, and on the fourth tick (3 &gt;= 3)
  /// the time is set and the count returns to 0.
  /// </summary>
  void timer_onTimeChange(object sender, TimeChangeEventArgs e)
  {
   digiClock.Update(simulation.timer.Now);

   if ((simulation.timer.SpeedMultiplier == 1) || (updateCount >= simulation.timer.SpeedMultiplier - 1))
   {
    clock.Time = simulation.timer.Now;
    updateCount = 0;
   }
   else
   {
    updateCount++;
   }
  }
  /// <summary>
  /// Clears child controls hosted in conversationWindow; its Items are left in place.
  /// </summary>
  void commSystem_conversationTerminated(CommConversation conversation)
  {
   conversationWindow.Controls.Clear();
  }
  /// <summary>
  /// Lines from the CommSystem put a yellow background on the message box, while the user's own
  /// replies in button_Click use the window colour.
  /// </summary>
  void commSystem_conversationBitFloated(string channel, string sender, string text)
  {
   AddConversationBit(channel, sender, text, Color.FromArgb(255, 248, 142));
  }

  void commSystem_buttonRequested(object sender, string buttonID, int nextState, CommConversation conversation)
  {
   AddButton(buttonID, nextState, conversation);
  }

  void commSystem_buttonRequestedWithTag(object sender, string buttonID, int nextState, CommConversation conversation, string tag)
  {
   AddButtonWithTag(buttonID, nextState, conversation, tag);
  }

  /// <summary>
  /// A non-null button tag is a consist ID, and the matching consist becomes the conversation's
  /// SelectedTrain before the reply goes on. The reply is logged under the localized "You", and
  /// clearing the buttons before ProceedToNext means any buttons added during that call survive.
  /// </summary>
  void button_Click(object sender, EventArgs e)
  {
   if ((sender as CommButton).Tag != null)
   {
    (sender as CommButton).Conversation.SelectedTrain = simulation.consistList.WithID((string)(sender as CommButton).Tag);
   }
   AddConversationBit((sender as CommButton).Conversation.Channel, Loc.Get(1u, "You"), (sender as CommButton).UnWrappedText, SystemColors.Window);
   ClearButtons();
   (sender as CommButton).ProceedToNext();
  }

  private void CommunicationsForm_KeyDown(object sender, KeyEventArgs e)
  {
  }

  private void CommunicationsForm_KeyUp(object sender, KeyEventArgs e)
  {
  }
  private void conversationWindow_DrawItem(object sender, DrawListViewItemEventArgs e)
  {
  }
  /// <summary>
  /// Owner-drawn cells: the channel and transmitter columns (indexes 0 and 1) get the line's stored
  /// pastel and a black right border; the text column is drawn plain.
  /// </summary>
  private void conversationWindow_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
  {
   if (e.ColumnIndex < 2)
   {
    // e.Item.Tag is the colour index stored by AddConversationBit.
    e.Graphics.FillRectangle(new SolidBrush(Colors[(int)e.Item.Tag]), e.Bounds);
    e.Graphics.DrawLine(Pens.Black, new Point(e.Bounds.Width - 1 + e.Bounds.X, e.Bounds.Y),
     new Point(e.Bounds.Width - 1 + e.Bounds.X, e.Bounds.Y + e.Bounds.Height - 1));
    e.DrawText();
   }
   else
   {
    e.DrawText();
   }
  }
  /// <summary>
  /// Keeps the log filling the left pane and gives the text column whatever the first two columns
  /// leave: a 500-wide pane with 80 and 120 wide columns leaves 300.
  /// </summary>
  private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
  {
   conversationWindow.SuspendLayout();
   conversationWindow.Width = splitContainer1.Panel1.Width;
   conversationWindow.Columns[2].Width = conversationWindow.Width
    - conversationWindow.Columns[0].Width - conversationWindow.Columns[1].Width;
   conversationWindow.ResumeLayout();
  }
  private void conversationWindow_Click(object sender, EventArgs e)
  {
  }
  private void copyToNotebookToolStripMenuItem_Click(object sender, EventArgs e)
  {
  }

  /// <summary>
  /// Raises OnSendToNotebook only when a handler is attached.
  /// </summary>
  protected void ToNoteBook(string text)
  {
   if (OnSendToNotebook != null)
   {
    OnSendToNotebook(text);
   }
  }
  /// <summary>
  /// Right-clicking a log line sends "transmitter: text" to the notebook; clicks that hit no item
  /// are ignored.
  /// </summary>
  private void conversationWindow_MouseDown(object sender, MouseEventArgs e)
  {
   ListViewHitTestInfo info = conversationWindow.HitTest(e.X, e.Y);

   if ((e.Button == MouseButtons.Right) && (info.Item != null))
   {
    ToNoteBook(info.Item.SubItems[1].Text + ": " + info.Item.SubItems[2].Text);
   }
  }
  private void conversationWindow_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
  {
   e.DrawDefault = true;
  }

  /// <summary>
  /// Remembers the focused control when the splitter is pressed, so MouseUp can give focus back
  /// after the drag.
  /// </summary>
  private void splitContainer_MouseDown(object sender, MouseEventArgs e)
  {
   focused = getFocused(Controls);
  }

  /// <summary>
  /// Walks down the control tree: returns a control that has focus itself, otherwise descends into
  /// the first child collection that contains focus; returns null when no control in the collection
  /// has focus.
  /// </summary>
  private Control getFocused(Control.ControlCollection controls)
  {
   foreach (Control control in controls)
   {
    if (control.Focused)
    {
     return control;
    }
    else if (control.ContainsFocus)
    {
     return getFocused(control.Controls);
    }
   }
   return null;
  }

  private void splitContainer_MouseUp(object sender, MouseEventArgs e)
  {
   if (focused != null)
   {
    focused.Focus();
    focused = null;
   }
  }

  private void hScrollbar_Scroll(object sender, ScrollEventArgs e)
  {
  }
  private void CommunicationsForm_ResizeEnd(object sender, EventArgs e)
  {
  }
  private void CommunicationsForm_Resize(object sender, EventArgs e)
  {
  }

  /// <summary>
  /// Hides the vertical scrollbar so the canvas scrolls only sideways, and rechecks the indicators
  /// because the visible width changed.
  /// </summary>
  private void scrollBox_Resize(object sender, EventArgs e)
  {
   scrollBox.VerticalScroll.Visible = false;
   leftIndicator.Visible = ComputeLeftIndicator();
   rightIndicator.Visible = ComputeRightIndicator();
  }

  /// <summary>
  /// The CALL key ignores the mouse while the simulation is paused, and only presses that
  /// panel.Within places on the key itself count.
  /// </summary>
  private void callBox_MouseDown(object sender, MouseEventArgs e)
  {
   if (!simulation.timer.Paused)
   {
    if (panel.Within(e.Location, CallElement))
    {
     CallElement.Press(e.Button);
    }
   }
  }

  private void callBox_MouseUp(object sender, MouseEventArgs e)
  {
   if (!simulation.timer.Paused)
   {
    if (panel.Within(e.Location, CallElement))
    {
     CallElement.Release(e.Button);
    }
   }
  }

  /// <summary>
  /// Scrolling changes which lamps are out of view, so both indicators are recomputed.
  /// </summary>
  private void scrollBox_Scroll(object sender, ScrollEventArgs e)
  {
   leftIndicator.Visible = ComputeLeftIndicator();
   rightIndicator.Visible = ComputeRightIndicator();
  }

  private void CommunicationsForm_Load(object sender, EventArgs e)
  {
  }
  private void CommunicationsForm_FormClosed(object sender, FormClosedEventArgs e)
  {
  }
  private void CommunicationsForm_FormClosing(object sender, FormClosingEventArgs e)
  {
  }
 }
}
