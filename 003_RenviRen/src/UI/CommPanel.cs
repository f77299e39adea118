/*
 * A WinForms control that paints a list of clickable Elements onto one shared bitmap shown in a
 * PictureBox and passes mouse presses and releases on to them. Elements are registered through
 * AddElement, which subscribes to each element's state-change event. Each state change redraws
 * that element with the image chosen by its state name, then raises onElementChange. Mouse
 * handling skips Call elements and does nothing while the simulation timer is paused. A press is
 * refused with a message while the CommSystem is locked to some other element.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Common.Helpers;
using RenviRen.Comm;
using RenviRen.Simulation;

namespace RenviRen.UI
{
    public partial class CommPanel : UserControl
    {
        /// <summary>
        /// previous carries the element's state before the change, so listeners can compare it with
        /// the element's current State.
        /// </summary>
        public delegate void OnElementChange(object sender, EventArgs e, Element.ElementState previous);
        public event OnElementChange onElementChange;
        public delegate void OnUserMessage(String message);
		public event OnUserMessage onUserMessage;
        /// <summary>
        /// The same list instance is handed to commSystem.elements in the constructor, so both see
        /// every added element. Order matters: hit tests take the first match.
        /// </summary>
        public List<Element> elements; //<-- holder of all elements
        private List<Bitmap> images; //<-- holder of all images
        /// <summary>
        /// Maps ElementState.ToString() to an index into images; a state with no key makes
        /// BitmapWithState throw KeyNotFoundException.
        /// </summary>
        private Dictionary<String, int> elementIndices;//<-- holder of all indices
        private const int FONTSIZE = 9;

        public PictureBox canvas;
        private Color background;
        private PrivateFontCollection fonts;

        public Comm.CommSystem commSystem;
        private Sim simulation;

        public CommSystem CommunicationSystem {
            get { return commSystem; }
            set { commSystem = value; }
        }
        /// <summary>
        /// Field initializers run before the constructor body, so the font name is ready before any
        /// Draw call.
        /// </summary>
        private String FONTNAME = new Font(FontFamily.GenericSansSerif, FONTSIZE, System.Drawing.GraphicsUnit.Pixel).Name;
        /// <summary>
        /// The elements parameter is the list of state images, not Element objects. The Element
        /// list starts empty and is filled only through AddElement.
        /// </summary>
        public CommPanel(Control parent, Size size,Color background, List<Bitmap> elements, Dictionary<String, int> elementIndices, Sim simulation)
        {
            InitializeComponent();
            this.simulation = simulation;
            this.Size = size;
            this.background = background;
            this.Parent = parent;
            this.elements = new List<Element>();
            this.elementIndices = elementIndices;
            this.images = elements;
            this.InitBase(background,size);
            fonts = new PrivateFontCollection();
            commSystem = new CommSystem(simulation);
            commSystem.elements = this.elements;
            // This is a static field, so the most recently constructed panel's CommSystem is the
            // one CommConversation uses.
            CommConversation.commSystem = commSystem;
        }

        /// <summary>
        /// Disposes the canvas image first and then the canvas. Each step ignores any exception,
        /// for example when the canvas or its image is null.
        /// </summary>
        public void Dispose()
        {
            try { canvas.Image.Dispose(); }
            catch (Exception) { }
            try { canvas.Dispose(); }
            catch (Exception) { }
        }

        /// <summary>
        /// font must be a byte[]; any other object makes the cast throw InvalidCastException. The
        /// GCHandle is pinned and not freed here, so the font bytes stay at a fixed address for the
        /// collection.
        /// </summary>
        public void AddFont(Object font)
        {
            byte[] b = (byte[])font;
			var gchandle = System.Runtime.InteropServices.GCHandle.Alloc(font, System.Runtime.InteropServices.GCHandleType.Pinned);
            fonts.AddMemoryFont(gchandle.AddrOfPinnedObject(), b.Length);
        }

        /// <summary>
        /// The canvas bitmap has the control's size and is cleared to the background colour. Draw
        /// later paints non-Call elements into this bitmap.
        /// </summary>
        private void InitBase(Color color, Size size)
        {
            canvas = new PictureBox();
            canvas.Parent = this;
            canvas.Size = size;
            canvas.Image = new Bitmap(size.Width, size.Height);
            Graphics g = Graphics.FromImage(canvas.Image);
            g.Clear(color);
            g.Dispose();
            canvas.MouseDown += new MouseEventHandler(canvas_MouseDown);
            canvas.MouseUp += new MouseEventHandler(canvas_MouseUp);
            canvas.MouseEnter += new EventHandler(canvas_MouseEnter);
        }

        /// <summary>
        /// Release goes to the first non-Call element under the pointer. Unlike MouseDown, it is
        /// not gated by the CommSystem lock.
        /// </summary>
        public void canvas_MouseUp(object sender, MouseEventArgs e)
        {
            if (!simulation.timer.Paused)
            {
                Element selected = null;
                foreach (Element element in this.elements) {
                    if (element.Type != Element.ElementType.Call)
                    {
                        if (Within(e.Location, element))
                        {
                            selected = element;
                            break;
                        }
                    }
                }
                if (selected != null)
                    selected.Release(e.Button);
            }
        }

        private void canvas_MouseEnter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Bounds are inclusive and come from the bitmap for the element's current state. Example:
        /// at (10,20) with a 40x30 image, X 10..50 and Y 20..50 match, so (50,50) is inside.
        /// </summary>
        public bool Within(Point p, Element element)
        {
            if (p.X >= element.Location.X)
            {
                if (p.X <= element.Location.X + BitmapWithState(element.State).Width)
                {
                    if (p.Y >= element.Location.Y)
                    {
                        if (p.Y <= element.Location.Y + BitmapWithState(element.State).Height)
						{
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void canvas_MouseDown(object sender, MouseEventArgs e)
        {
            if (!simulation.timer.Paused) {
                Element selected = null;
                foreach (Element element in this.elements) {
                    if (Within(e.Location, element) && element.Type != Element.ElementType.Call)
                    {
                        selected = element;
                        break;
                    }
                }
                if (selected != null)
                {
                    // A press is allowed when nothing is locked, or when the unlocked element is
                    // this element or its Top or Bottom.
                    if (!commSystem.Locked || commSystem.unlockedElement == selected.Top || commSystem.unlockedElement == selected.Bottom || commSystem.unlockedElement == selected)
                    {
                        selected.Press(e.Button);
                        // Sending an empty message clears any earlier prompt shown to the user.
                        OnMessage("");
                    }
                    else
                    {
                        OnMessage(simulation.Loc.Get(65, "Please Finish The Current Conversation."));
                    }
                }
            }
        }

        protected virtual void OnChange(Element element, EventArgs e, Element.ElementState previous)
        {
            if (onElementChange != null)
            {
                onElementChange(element, e, previous);
            }
        }

        protected virtual void OnMessage(String message)
        {
            if (onUserMessage != null)
            {
                onUserMessage(message);
            }
        }

        public void AddElement(Element element)
        {
            this.elements.Add(element);
            element.onElementStateChange += new Element.OnElementStateChange(element_onElementStateChange);
            this.Draw(element);
        }

        /// <summary>
        /// The redraw happens before listeners are notified, so they see the canvas already showing
        /// the new state.
        /// </summary>
        private void element_onElementStateChange(object sender, EventArgs e, Element.ElementState previous)
        {
            this.Draw(sender as Element);
            OnChange(sender as Element, new EventArgs(), previous);
        }

        /// <summary>
        /// Call elements draw onto their own canvas; all other types share the panel canvas. The
        /// element's rectangle is filled with the background before the state image is drawn, so
        /// transparent areas do not keep pixels from the previous state.
        /// </summary>
        private void Draw(Element element)
        {
			Graphics g;
            if (element.Type != Element.ElementType.Call)
			{
				g = Graphics.FromImage(this.canvas.Image);
			}
			else
			{
				g = Graphics.FromImage(element.canvas.Image);
			}

            Bitmap bitmap = BitmapWithState(element.State);
            g.FillRectangle(new SolidBrush(background), new Rectangle(element.Location, bitmap.Size));
            g.DrawImageUnscaled(bitmap, element.Location);

            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
            // Single-label types put their text 5 pixels above the bottom edge. Two-label types
            // put Name at 60 and NameB at 5. Track labels are not title-cased.
            switch (element.Type)
            {
                case Element.ElementType.Call:
                    using (Font font = new Font(FONTNAME, FONTSIZE, System.Drawing.GraphicsUnit.Pixel))
                    {
                        DrawString(g, "Wekken", font, element, bitmap, 5);
                    }
                    break;
                case Element.ElementType.Neighbour:
                    using (Font font = new Font(FONTNAME, FONTSIZE, System.Drawing.GraphicsUnit.Pixel))
                    {
						DrawString(g, Common.Helpers.StringHelper.TitleCase(element.Name), font, element, bitmap, 5);
					}
                    break;
                case Element.ElementType.Signal:
                    using (Font font = new Font(FONTNAME, FONTSIZE, System.Drawing.GraphicsUnit.Pixel))
                    {
						DrawString(g, Common.Helpers.StringHelper.TitleCase(element.Name), font, element, bitmap, 60);
						DrawString(g, Common.Helpers.StringHelper.TitleCase(element.NameB), font, element, bitmap, 5);
					}
                    break;
                case Element.ElementType.Track:
                    using (Font font = new Font(FONTNAME, FONTSIZE, System.Drawing.GraphicsUnit.Pixel))
                    {
						DrawString(g, element.Name, font, element, bitmap, 60);
						DrawString(g, element.NameB, font, element, bitmap, 5);
					}
                    break;
                case Element.ElementType.Block:
                    using (Font font = new Font(FONTNAME, FONTSIZE, System.Drawing.GraphicsUnit.Pixel))
                    {
						DrawString(g, Common.Helpers.StringHelper.TitleCase(element.Name), font, element, bitmap, 60);
						DrawString(g, Common.Helpers.StringHelper.TitleCase(element.NameB), font, element, bitmap, 5);
					}
                    break;
            }

            g.Dispose();
            // Only the canvas that was drawn on is invalidated, which makes that PictureBox
            // repaint.
            if (element.Type != Element.ElementType.Call)
            {
                canvas.Invalidate();
            }
            else
            {
                element.canvas.Invalidate();
            }
        }

        /// <summary>
        /// Centres the label horizontally over the bitmap, with its bottom edge offset pixels above
        /// the bitmap's bottom. Example: width 40, text 20x11, location (10,20), height 30, offset
        /// 5 gives (20, 34).
        /// </summary>
        private void DrawString(Graphics g,String label, Font f,Element element, Bitmap bmp, int offset)
        {
            SizeF sz = g.MeasureString(label, f);
            g.DrawString(label, f, new SolidBrush(Color.Black), new PointF(bmp.Width / 2 - sz.Width / 2 + element.Location.X, element.Location.Y + bmp.Height - sz.Height - offset));
        }

        /// <summary>
        /// Looks up the image for a state through its enum name; an index beyond images throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private Bitmap BitmapWithState(Element.ElementState state)
        {
            return this.images[elementIndices[state.ToString()]];
        }
    }
}
