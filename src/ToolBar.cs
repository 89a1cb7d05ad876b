/*
 * Lays out, paints and drives a strip of command buttons shown in a dockable bar. Items live in an
 * array of ToolBarItem, each tied to a command in a shared command collection. UpdateLayout
 * measures every command and stores its bounds, and painting, hit testing and invalidation all
 * read those stored bounds afterwards. Mouse handlers move between a focus, a hot and a pressed
 * index, and a release over the pressed item hands its command to the collection. Bits in flags
 * hold orientation, text-only mode, whether items are persisted and whether a command push is
 * running, and collection changes come back through OnCommandChange to repaint the matching items.
 */
namespace DravoTec.NetIEClient
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using DravoTec.NetIEClient.Internal;

	/// <summary>
	///  ToolBar is a client panel that can be attached to the toolbar area
	/// of <see cref="Chart2D"/> control. ToolBar works in conjuction with
	/// <see cref="CommandCollection"/> collection to display bitmaps and texts
	/// and handles user actions with the toolbar elements
	/// </summary>
	[ToolboxItem(false), TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed	class	ToolBar	:	DockableBar
										,	IDockableBarMouse
										,	IToolBar
										,	IPersistable
										,	IHitTest
										,	System.Collections.IEnumerable
										,	IPainter
										,	IHitTestElement
										,	IPointFormatter
	{
		/// <summary>
		/// Value returned to the base bar for every ChangeDock event.
		/// </summary>
		private const int MinHeight	=	28;

		/// <summary>
		/// Supplies commands, painter metrics, font and owner-draw measuring; layout, paint and
		/// mouse-up dereference it directly, so it must be set through IToolBar.Commands or loading
		/// before those run.
		/// </summary>
		private	ICommandCollection		commands;
		/// <summary>
		/// Items in display order; null means the bar has no items. Each item's bounds is written
		/// by UpdateLayout.
		/// </summary>
		private	ToolBarItem[]	items;
		/// <summary>
		/// Flag4 marks vertical layout, Flag2 text-only mode, Flag3 persisted items, Flag6 a
		/// command push in progress, Flag1 selector tracking and Flag5 hiding on init.
		/// </summary>
		private	DisplayFlags	flags;
		/// <summary>
		/// Item that may be drawn highlighted, or -1; disabled items never become focused.
		/// </summary>
		private	int				focusIndex	=	-1;
		/// <summary>
		/// Last item under the pointer even when disabled; FormatPoint reads its text.
		/// </summary>
		private	int				hotIndex	=	-1;
		/// <summary>
		/// Item where the left button went down, or -1 when no press is active.
		/// </summary>
		private	int				pressedIndex	=	-1;
		private	HiliteFlags		hotState;
		/// <summary>
		/// Client rectangle reduced by GetBoundingBox to the first button cell; mouse moves test
		/// the cross axis against it.
		/// </summary>
		private	System.Drawing.Rectangle	displayRect;
		/// <summary>
		/// Size of a measured space, set only once a text item has been laid out; half its width
		/// becomes the text gap in OnPaintInit.
		/// </summary>
		private	System.Drawing.Size			gapDefault;

		/// <summary>
		/// Default Constructor for ToolBar class.
		/// </summary>
		public		ToolBar	() :
			base (ElementColor.WindowFrame)
		{
			this.Flags	|=	BarFlags.PaintBackground | BarFlags.AdornmentGrabber
							| BarFlags.InteractiveOnly;

			Border	=	DockBorder.None;
			ZOrder	=	10;
			AutoSize	=	true;
		}
		/// <summary>
		/// Runs the default setup first, then hands the ambient to the bar.
		/// </summary>
		internal	ToolBar	(IFrameAmbient ambient) :
			this ()
		{
			((IRequiresFrameAmbient)this).SetAmbient (ambient);
		}
		/// <summary>
		/// Returns a string representation for this control.
		/// </summary>
		/// <returns>A string identifying this control.</returns>
		public override string ToString()
		{
			string	strType	=	"ToolBar";
			return (strType);
		}
		/// <summary>
		/// Called for the Init bar event; a set Flag5 hides the bar at that point.
		/// </summary>
		private	void	OnDockChange	()
		{
			if	((this.flags & DisplayFlags.Flag5) != 0)
			{
				Visible	=	false;
			}
		}
		/// <summary>
		/// Base state is handled first and persist flag bit 2 stops after it. Flags and commands
		/// are always handled, items only while Flag3 is set, and a load ends by clearing Flag6,
		/// resubscribing to command changes and laying out.
		/// </summary>
		void	IPersistable.Serialize	(bool bSaving, IPersistBase persist)
		{
			Serialize (bSaving, persist);
			if	(((int)persist.Flags & 2) != 0)
			{
				return;
			}
			
			this.flags	=	(DisplayFlags)persist.Serialize
				("Flags", this.flags, default(DisplayFlags));
			this.commands	=	(ICommandCollection)persist.Serialize
				("Commands", this.commands, null, ObjFlags.None);
			if	((this.flags & DisplayFlags.Flag3) != 0)
			{
				this.items	=	(ToolBarItem[])persist.Serialize
					("Items", this.items, null, ObjFlags.NoNewObjects);
				// On load, every item is given the owning toolbar; this is skipped when the toolbar
				// has no item array.
				if	(!bSaving && this.items != null)
				{
					ToolBarItem[]	items;
					items	=	this.items;
					for	(int index = 0; index < items.Length; index++)
					{
						ToolBarItem	item;
						item	=	items[index];
						item.ToolBar	=	this;
					}
				}
			}
			if	(!bSaving)
			{
				// OnMouseUp and OnMouseLeave ignore input while Flag6 is set, so a loaded value
				// must not keep it.
				this.flags	&=	~DisplayFlags.Flag6;
				// Any earlier subscription is removed first, so OnCommandChange runs once per
				// change.
				commands.CommandChange	-=	new CommandEventHandler
					(this.OnCommandChange);
				commands.CommandChange	+=	new CommandEventHandler
					(this.OnCommandChange);
				UpdateLayout	();
			}
		}
		/// <summary>
		/// An empty array's enumerator lets a foreach over a toolbar with no items run zero times.
		/// </summary>
		System.Collections.IEnumerator		System.Collections.IEnumerable.GetEnumerator	()
		{
			if	(items == null)
			{
				return new ToolBarItem[0].GetEnumerator ();
			}
			return items.GetEnumerator ();
		}
		/// <summary>
		/// The whole bar answers as a single hit element, whatever the point.
		/// </summary>
		IHitTestElement	IHitTest.HitTest	(int x, int y)
		{
			return this;
		}
		HitType	IHitTestElement.HitType
		{
			get
			{
				return HitType.DockableBar;
			}
		}
		object	IHitTestElement.ContextData
		{
			get
			{
				return null;
			}
		}
		/// <summary>
		/// Draws each item through the collection's painter. Items with empty bounds are skipped,
		/// and indexSeparator advances with every item, so it always equals index when compared
		/// against focus and pressed.
		/// </summary>
		private	void	OnPaint	(IGraphicsEx gx, Rectangle rect)
		{
			CommandPaint		paint;
			ICommandPaint		painter;
			CommandPaintFlags	paintFlags;
			HiliteFlags			state;
			int					indexSeparator;
			ToolBarItem[]		items;
			int					itemsLength;
			int					index;

			if	(this.items == null)
			{
				return;
			}
			paintFlags	=	OnPaintInit (out paint);
			painter	=	commands.Painter;
			painter.SyncSystem	(false, CommandStyles.None);
			indexSeparator	=	0;
			items	=	this.items;
			itemsLength	=	items.Length;
			index	=	0;
			while (index < itemsLength)
			{
				ToolBarItem	item;
				Rectangle	itemRect;

				item	=	items[index];
				itemRect			=	item.bounds;
				if	(!itemRect.IsEmpty)
				{
					state	=	HiliteFlags.None;
					if	(indexSeparator == focusIndex)
					{
						state	|=	HiliteFlags.On;
					}
					if	(indexSeparator == pressedIndex)
					{
						state	|=	HiliteFlags.Pushed;
					}
					// Item bounds are stored relative to the layout origin and are shifted into
					// the paint rectangle here.
					itemRect.Offset     (rect.Location);

					painter.Paint		(commands, gx, ref itemRect, paintFlags,
						item.Command, state, ref paint, item.CommandIndex, 0);
				}
				indexSeparator++;
				index++;
			}
			// Disposes the paint state built by OnPaintInit once every item has been drawn.
			paint.Dispose ();
		}
		/// <summary>
		/// Overrides the default paint strategy by painting the
		/// toolbar buttons and other items that are contained in this toolbar.
		/// </summary>
		protected override bool 	PaintClient (PaintBar paint, ref PaintInfo paintInfo)
		{
			OnPaint (paintInfo.gx, paintInfo.r);
			return true;
		}
		/// <summary>
		/// Overrides the default implementation to handle specific events for this object.
		/// </summary>
		/// <param name="barEvent">The event ID that has occurred.</param>
		/// <param name="param">Event specific parameter.</param>
		/// <returns>varies per event</returns>
		protected override int OnBarEvent (BarEvent barEvent, object param)
		{
			switch (barEvent)
			{
				case	BarEvent.Init:
					OnDockChange	();
					break;

				case	BarEvent.ChangeDock:
					// A non-horizontal dock sets Flag4, which switches layout, painting and hit
					// testing to the vertical axis.
					if	(!IsHorizontal)
					{
						this.flags	|=	DisplayFlags.Flag4;
					}
					else
					{
						this.flags	&=	~DisplayFlags.Flag4;
					}
					return MinHeight;

				case	BarEvent.ChangeClient:
					this.UpdateLayout ();
					break;

			    // Asks the ambient, when it implements IAmbient, to repaint all children and
			    // option commands.
			    case    BarEvent.VisibleChanged:
				{
					IAmbient	ambient;
					ambient	=	Ambient as IAmbient;
					if	(ambient != null)
					{
						ambient.Repaint	(RepaintFlags.AllChildren | RepaintFlags.OptionCommands);
					}
					break;
				}
			}
			return 0;
		}
		/// <summary>
		/// Reports ready only while images are shown, that is while Flag2 is clear.
		/// </summary>
		bool	IPointFormatter.IsReady()
		{
			return ((this.flags & DisplayFlags.Flag2) == 0);
		}
		/// <summary>
		/// Gives the hot item's command text, even for a disabled command; no hot item or a
		/// separator item gives null.
		/// </summary>
		string	IPointFormatter.FormatPoint(Point point)
		{
			if	(hotIndex < 0)
			{
				return null;
			}
			ICommand	command;
			command	=	this.items[hotIndex].Command;
			if	(command == null)
			{
				return null;
			}
			return command.Text;
		}
		/// <summary>
		/// Flag1 makes FindItem also match selector sub-commands and lets OnCommandChange refresh
		/// the selector image.
		/// </summary>
		internal	void	RequestRefresh	()
		{
			flags |= DisplayFlags.Flag1;
		}
		/// <summary>
		/// Selects sub-command indexSub on a non-virtual-list command and, for ChildImage commands,
		/// copies that sub-command's image. For sub-commands [7, 9] and indexSub 1, the selected
		/// index becomes 1 and the image index comes from command 9.
		/// </summary>
		internal	void	UpdateCommandImage	(ICommand command, int indexSub)
		{
			ISubCommandList		subCommands;

			if	((command.Style & CommandStyles.VirtualList) != 0)
			{
				return;
			}
			subCommands	=	command.SubCommands;
			subCommands.SelectedIndex	=	indexSub;
			if	((command.Style & CommandStyles.ChildImage) == 0)
			{
				return;
			}

			command.ImageIndex	=	commands[subCommands[indexSub]].
				ImageIndex;
		}
		/// <summary>
		/// Builds one item per id in the given order and lays them out, leaving Flag3 unchanged.
		/// </summary>
		void	IToolBar.Init	(int[] ids)
		{
			int length = ids.Length;
			items = new ToolBarItem[length];
			int index = 0;
			while (index < length)
			{
				items[index] = new ToolBarItem(this, ids[index]);
				index++;
			}
			UpdateLayout();
		}
		bool	IToolBar.HasItems
		{
			get
			{
				return (items != null);
			}
		}
		ICommandCollection		IToolBar.Commands
		{
			get
			{
				return this.commands;
			}
			set
			{
				commands	=	value;
				commands.CommandChange	+=	new CommandEventHandler
					(this.OnCommandChange);
			}
		}
		/// <summary>
		/// Maps to Flag3, which decides whether Serialize writes and reads the item array; SetItems
		/// and the indexer setter also set it.
		/// </summary>
		bool	IToolBar.Dirty
		{
			get
			{
				return	((this.flags & DisplayFlags.Flag3) != 0);
			}
			set
			{
				if	(value)
				{
					this.flags	|=	DisplayFlags.Flag3;
				}
				else
				{
					this.flags	&=	~DisplayFlags.Flag3;
				}
			}
		}
		System.Collections.ICollection	IToolBar.Items
		{
			get
			{
				return items;
			}
		}
		/// <summary>
		/// Uses the command collection's font when it has one, otherwise the ambient font.
		/// </summary>
		private System.Drawing.Font Font
		{
			get
			{
				System.Drawing.Font font;
				font	=	commands.Font;
				if	(font != null)
				{
					return font;
				}
				return Ambient.AmbientFont;
			}
		}
		/// <summary>
		/// Marks the items as persisted, swaps in the new array (null for Clear), then lays out and
		/// repaints.
		/// </summary>
		private	void	SetItems	(ToolBarItem[] items)
		{
			this.flags	|=	DisplayFlags.Flag3;
			this.items	=	items;
			UpdateLayout ();
			Repaint ();
		}
		/// <summary>
		/// OnPaintInit registers this bar as painterBack, so the command painter can call back here
		/// to draw the bar background behind buttons.
		/// </summary>
		void	IPainter.Paint	(IGraphicsEx gx, Rectangle rect)
		{
			PaintBackground (gx, rect);
		}
		/// <summary>
		/// Fills the shared paint state and returns the painter flags: Horz unless Flag4 is set,
		/// plus ShowTextOnly in the style when Flag2 is set.
		/// </summary>
		private	CommandPaintFlags	OnPaintInit		(out CommandPaint paint)
		{
			CommandPaintFlags	flags;

			flags	=	CommandPaintFlags.ComboEdit | CommandPaintFlags.Toolbar;
			if	((this.flags & DisplayFlags.Flag4) == 0)
			{
				flags	|=	CommandPaintFlags.Horz;
			}
			Color	color;
			Color	colorTop;
			Color	colorBottom;
			color	=	this.BackColor;
			AdornmentPainter.Blend	(color, out colorTop, out colorBottom);
			paint.painterBack		=	this;
			paint.brushBack			=	new SolidBrush (color);
			paint.penSeparatorDark	=	null;
			paint.penSeparatorLight	=	null;
			paint.fontText			=	Font;
			paint.xGapText			=	gapDefault.Width / 2;
			paint.brushText			=	System.Drawing.SystemBrushes.ControlText;
			paint.brushTextDisabled	=	new SolidBrush (SystemColors.GrayText);
			paint.cmdStyle			=	CommandStyles.None;
			paint.imageGap			=	0;
			if	((this.flags & DisplayFlags.Flag2) != 0)
			{
				paint.cmdStyle	|=	CommandStyles.ShowTextOnly;
			}
			return flags;
		}
		/// <summary>
		/// Shrinks rect to one full button cell placed at the start of the strip. Horizontal with
		/// height 30 and SizeFull 24x22: y grows by (30-22)/2 = 4 and x by the gap width. Vertical
		/// centres across the width and steps down by the gap height.
		/// </summary>
		private	void	GetBoundingBox	(ref Rectangle rect)
		{
			Size	sizeFull;
			Size	sizeGap;
			sizeFull	=	commands.Painter.SizeFull;
			sizeGap		=	commands.Painter.SizeGap;
			if	((this.flags & DisplayFlags.Flag4) != 0)
			{
				int	xPos;
				xPos	=	(rect.Width - sizeFull.Width) / 2;
				rect.X	+=	xPos;
				rect.Y	+=	sizeGap.Height;
			}
			else
			{
				int	yCenter;
				yCenter	=	(rect.Height - sizeFull.Height) / 2;
				rect.X	+=	sizeGap.Width;
				rect.Y	+=	yCenter;
			}
			rect.Size	=	sizeFull;
		}
		/// <summary>
		/// Assigns consecutive bounds along the layout axis, one pixel apart, and returns early
		/// with no items, no ambient or an empty client area. Separators take SeparatorGap, image
		/// items one cell, text items their measured text plus extra gap, owner-drawn items what
		/// the collection reports, and selectors add SelectorBox unless in text-only mode.
		/// </summary>
		private	void	UpdateLayout	()
		{
			Rectangle	rect;
			Size		size;
			Graphics	gx;
			int			separatorGap;
			int			selectorBox;
			bool		hideImages;
			System.Drawing.Font
						font;
			int			textExtraGap;
			ToolBarItem[]	items;
			int				itemsLength;

			if	(this.items == null)
			{
				return;
			}
			if	(Ambient == null)
			{
				return;
			}
			displayRect	=	DisplayRectangle;
			if	(displayRect.Width == 0 || displayRect.Height == 0)
			{
				return;
			}

			GetBoundingBox	(ref displayRect);
			rect		=	displayRect;
			size		=	new Size (0, 0);
			gx			=	null;
			separatorGap=	commands.Painter.SeparatorGap;
			selectorBox	=	commands.Painter.SelectorBox;
			hideImages	=	(this.flags & DisplayFlags.Flag2) != 0;
			font		=	null;
			textExtraGap	=	0;
			items		=	this.items;
			itemsLength	=	items.Length;
			for (int index = 0; index < itemsLength; index++)
			{
				ToolBarItem item;
				ICommand	command;
				int			width;
				int			imageIndex;
				int			commandId;

				item		=	items[index];
				command		=	item.Command;
				if	(command == null)
				{
					width	=	separatorGap;
				}
				else
				{
					imageIndex	=	command.ImageIndex;
					if	(hideImages)
					{
						imageIndex	=	-1;
					}
					// Text-only mode forces imageIndex to -1, so only PreferImage commands keep an
					// image-sized cell, and ShowTextOnly always takes the text path.
					if	((imageIndex != -1 || (command.Style & CommandStyles.PreferImage) != 0)
						&& (command.Style & CommandStyles.ShowTextOnly) == 0)
					{
						if	((this.flags & DisplayFlags.Flag4) != 0)
						{
							width	=	rect.Height;
						}
						else
						{
							width	=	rect.Width;
						}
					}
					else
					{
						// A Graphics is created for the first text item only, reused for the rest
						// and disposed after the loop. If W measures 12 pixels, textExtraGap is 6
						// with images shown and 12 in text-only mode.
						if	(gx == null)
						{
							gx			=	CreateGraphics ().Graphics;
							font		=	Font;
							gapDefault	=	gx.MeasureString (" ", font).ToSize ();
							textExtraGap	=	gx.MeasureString ("W", font).ToSize ().Width;
							if	(!hideImages)
							{
								textExtraGap	/=	2;
							}
						}

						if	((command.Style & CommandStyles.OwnerDraw) != 0)
						{
							MeasureItemCmdEventArgs	measure;

							commandId	=	command.ID;
							// For ChildImage commands the selected sub-command's id is what gets
							// measured.
							if	((command.Style & CommandStyles.ChildImage) != 0)
							{
								commandId	=	command.SubCommands[command.SubCommands.SelectedIndex];
							}
							measure	=	new MeasureItemCmdEventArgs
								(gx, font, commandId, 0);
							commands.OnMeasureItem	(measure);
							// In vertical layout the item height is the extent along the axis.
							if	((this.flags & DisplayFlags.Flag4) != 0)
							{
								width	=	measure.ItemHeight;
							}
							else
							{
								width	=	measure.ItemWidth;
							}
						}
						else
						{
							SizeF	sizeText;

							sizeText	=	gx.MeasureString (command.Text, font);
							size	=	sizeText.ToSize ();
							width	=	size.Width + textExtraGap;
						}
					}
					if	((command.Style & CommandStyles.Selector) != 0 && !hideImages)
					{
						width	+=	selectorBox;
					}
				}

				// Horizontal items take the full cell height; an item at x 4 with width 24 spans 4
				// to 28 and the next starts at 29.
				if	((this.flags & DisplayFlags.Flag4) == 0)
				{
					item.bounds	=	new Rectangle
						(rect.X, rect.Y, width, rect.Height);
					rect.X	=	item.bounds.Right + 1;
				}
				else
				{
					item.bounds	=	new Rectangle
						(rect.X, rect.Y, rect.Width, width);
					rect.Y	=	item.bounds.Bottom + 1;
				}
			}
			if	(gx != null)
			{
				gx.Dispose ();
			}
		}
		/// <summary>
		/// Fills count slots from index with placeholder items for command id -1.
		/// </summary>
		private	void	ResizeItems (ToolBarItem[] items, int index, int count)
		{
			for (int loop = 0; loop < count; loop++)
			{
				items[index]	=	new ToolBarItem (this, -1);
				index++;
			}
		}
		/// <summary>
		/// Repaints the item's bounds grown by one pixel on each side; the index must point into
		/// items.
		/// </summary>
		private	void	Invalidate	(int focusIndex)
		{
			ToolBarItem[]	items;
			Rectangle		rect;
			items	=	this.items;
			rect	=	items[focusIndex].bounds;
			rect.Inflate (1, 1);
			Repaint	(rect);
		}
		/// <summary>
		/// Returns the first item whose CommandIndex equals id, skipping -1 entries. With Flag1
		/// set, a selector item whose sub-commands contain id2 also matches and reports that sub
		/// position in indexSub.
		/// </summary>
		private	int		FindItem	(int id, int id2, out int indexSub)
		{
			int				itemsLength;
			ToolBarItem[]	items;
			int				indexItem;
			int				indexSubResult;
			bool			hasExtraImages;

			indexSub		=	-1;
			items			=	this.items;
			if	(items	==	null)
			{
				return -1;
			}
			
			itemsLength		=	items.Length;
			hasExtraImages	=	(flags & DisplayFlags.Flag1) != 0;
			indexItem		=	0;
			while (indexItem < itemsLength)
			{
				ICommand	command;
				int			commandIndex;

				commandIndex	=	items[indexItem].CommandIndex;
				if	(commandIndex != -1)
				{
					if	(commandIndex == id)
					{
						return indexItem;
					}
					if	(hasExtraImages)
					{
						command	=	commands.GetCommandFromIndex (commandIndex);
						if	((command.Style & CommandStyles.Selector) != 0)
						{
							indexSubResult	=	command.SubCommands.IndexOf (id2);
							if	(indexSubResult != -1)
							{
								indexSub	=	indexSubResult;
								return indexItem;
							}
						}
					}
				}
				indexItem++;
			}
			return -1;
		}
		/// <summary>
		/// With no focus, scans every item. Otherwise starts at the focused item and steps toward
		/// the point along the layout axis, stopping once an item lies past the point. This relies
		/// on bounds increasing in item order, which UpdateLayout produces.
		/// </summary>
		private	int		FindHitTest	(int x, int y)
		{
			ToolBarItem[]	items;
			int				indexItem;
			int				itemsLength;
			bool			vertical;
			bool			backward;
			int				position;
			ToolBarItem		item;

			items		=	this.items;
			itemsLength	=	items.Length;
			vertical	=	(flags & DisplayFlags.Flag4) != 0;
			position	=	vertical ? y : x;
			if	(focusIndex == -1)
			{
				indexItem	=	0;
				while (indexItem < itemsLength)
				{
					if	(items[indexItem].bounds.Contains (x, y))
					{
						return indexItem;
					}
					indexItem++;
				}
				return -1;
			}

			indexItem	=	focusIndex;
			item		=	items[indexItem];
			if	(item.bounds.Contains (x, y))
			{
				return indexItem;
			}
			if	(vertical)
			{
				backward	=	position < item.bounds.Top;
			}
			else
			{
				backward	=	position < item.bounds.Left;
			}
			while (true)
			{
				Rectangle	rect;

				if	(backward)
				{
					indexItem--;
					if	(indexItem < 0)
						return -1;
				}
				else
				{
					indexItem++;
					if	(indexItem >= itemsLength)
						return -1;
				}
				item	=	items[indexItem];
				rect	=	item.bounds;
				if	(rect.Contains (x, y))
				{
					return indexItem;
				}
				if	(backward)
				{
					// Moving backward, an item ending at or before the point means the point fell
					// in a gap, so nothing is hit.
					if	(position >= (vertical ? rect.Bottom : rect.Right))
						return -1;
				}
				else
				{
					if	(position < (vertical ? rect.Top : rect.Left))
						return -1;
				}
			}
		}
		/// <summary>
		/// Gets the focus and state from before the move; when either differs from the current
		/// ones, both the old and the new focused item are repainted.
		/// </summary>
		private	void	SetHiLite	(int index, HiliteFlags flags)
		{
			if	(this.focusIndex == index && this.hotState == flags)
			{
				return;
			}
			if	(index != -1)
			{
				Invalidate	(index);
			}
			if	(this.focusIndex != -1)
			{
				Invalidate	(this.focusIndex);
			}
		}
		/// <summary>
		/// Ignores moves outside the client area unless a press is active. While pressing, focus
		/// stays on the pressed item and Pushed is kept only while the pointer is over it. A
		/// disabled item becomes hot but not focused.
		/// </summary>
		bool	IDockableBarMouse.OnMouseMove	(MouseEventArgs args)
		{
			int index;
			HiliteFlags hotState;
			bool inside;
			ICommand command;
			int x;
			int y;
			x = args.X;
			y = args.Y;
			if (this.pressedIndex == -1 && !DisplayRectangle.Contains(x, y))
			{
				return false;
			}
			if (this.items == null)
			{
				return false;
			}
			if ((this.flags & DisplayFlags.Flag4) != 0)
			{
				inside = x >= displayRect.Left && x < displayRect.Right;
			}
			else
			{
				inside = y >= displayRect.Top && y < displayRect.Bottom;
			}
			index = this.focusIndex;
			hotState = this.hotState;
			// Each move starts from On alone, so Pushed reappears only while over the pressed
			// item.
			this.hotState = HiliteFlags.On;
			if (!inside)
			{
				this.focusIndex = this.pressedIndex;
			}
			else if (this.pressedIndex != -1)
			{
				if (this.items[this.pressedIndex].bounds.Contains(x, y))
				{
					this.hotState |= HiliteFlags.Pushed;
				}
				this.focusIndex = this.pressedIndex;
			}
			else
			{
				this.focusIndex = FindHitTest(x, y);
			}
			this.hotIndex = this.focusIndex;
			if (this.focusIndex != -1 && this.focusIndex != this.pressedIndex)
			{
				command = this.items[this.focusIndex].Command;
				if (command != null && !command.Enabled)
				{
					this.focusIndex = -1;
				}
			}
			this.SetHiLite (index, hotState);
			return true;
		}
		/*--- IDockableBarMouse ---*/
		bool	IDockableBarMouse.OnMouseDown (MouseEventArgs args)
		{
			Rectangle	displayRect;

			if	(args.Button != MouseButtons.Left)
			{
				return false;
			}

			displayRect	=	DisplayRectangle;
			if	(!displayRect.Contains (args.X, args.Y))
			{
				return false;
			}
			if	(focusIndex == -1)
			{
				return false;
			}

			pressedIndex			=	focusIndex;
			this.hotState			=	HiliteFlags.On | HiliteFlags.Pushed;
			Invalidate					(focusIndex);
			return	true;
		}
		/// <summary>
		/// Fires the command only when the release happens over the pressed item, passing the
		/// item's bottom-left corner and adding TopMenu in text-only mode. Flag6 is held during
		/// PushCommand so mouse-up and mouse-leave handling are skipped until it returns.
		/// </summary>
		bool	IDockableBarMouse.OnMouseUp (MouseEventArgs args)
		{
			bool	defaultHandling;
			CommandMenuFlags		topMenu;
			ToolBarItem				focusItem;

			defaultHandling	=	((flags & DisplayFlags.Flag6) == 0);
			if	(!defaultHandling)
			{
				return false;
			}

			if	(pressedIndex == -1)
			{
				return false;
			}

			if	((this.hotState & HiliteFlags.Pushed) != 0 && focusIndex != -1)
			{
				topMenu	=	CommandMenuFlags.None;
				focusItem	=	items[focusIndex];
				flags |= DisplayFlags.Flag6;
				if	((flags & DisplayFlags.Flag2) != 0)
				{
					topMenu	|=	CommandMenuFlags.TopMenu;
				}
				commands.PushCommand  (Control, focusItem.CommandIndex, focusItem.Command,
					new Point (focusItem.bounds.Left, focusItem.bounds.Bottom),
					null, topMenu);
											
				Invalidate	(focusIndex);
				flags	&=	~DisplayFlags.Flag6;
			}
			else if	(focusIndex != -1)
			{
				Invalidate	(focusIndex);
			}

			// Both indexes are cleared on every handled release, whether or not a command was
			// pushed.
			pressedIndex	=	-1;
			focusIndex		=	-1;
			return	true;						
		}
		/*--- if mouse leaves the control ---*/
		void	IDockableBarMouse.OnMouseLeave()
		{
			bool	defaultHandling;

			defaultHandling	=	(flags & DisplayFlags.Flag6) == 0;
			if	(defaultHandling && focusIndex != -1)
			{
				Invalidate	(focusIndex);
				focusIndex	=	-1;
			}
		}
		void	IDockableBarMouse.OnMouseEnter()
		{
		}
		void	IDockableBarMouse.OnMouseHover()
		{
		}
		void	IDockableBarMouse.OnCancel()
		{
		}
		/// <summary>
		/// Skips work while IgnoreLayout is nonzero and repaints everything when nID is -1. Changes
		/// from other controls, or any change once Flag1 is set, locate the item through nPos and
		/// nID. With Flag1, a selector item gets its image updated, and a change this bar raised
		/// stops there without a repaint. A second pair, nPos2 and nID2, repaints its item too.
		/// </summary>
		private void OnCommandChange(object sender, CommandsEventArgs args)
		{
			bool	trackImageList;
			int		indexSub;
			int		index;
			ICommand command;
			if (this.IgnoreLayout != 0)
			{
				return;
			}
			if (args.nID == -1)
			{
				this.Repaint();
				return;
			}
			trackImageList = ((this.flags & DisplayFlags.Flag1) != 0);
			if ((object)args.control != this || trackImageList)
			{
				index = this.FindItem(args.nPos, args.nID, out indexSub);
				if (index != -1)
				{
					if (!trackImageList)
					{
						this.Invalidate(index);
					}
					else
					{
						command = this.items[index].Command;
						if ((command.Style & CommandStyles.Selector) != 0 && indexSub >= 0)
						{
							this.UpdateCommandImage(command, indexSub);
						}
						if ((object)args.control == this)
						{
							return;
						}
						this.Invalidate(index);
					}
				}
			}
			if (args.nID2 != -1)
			{
				index = this.FindItem(args.nPos2, args.nID2, out indexSub);
				if (index != -1)
				{
					this.Invalidate(index);
				}
			}
		}
		protected override DockBorder DefaultDockBorder
		{
			get	{	return DockBorder.None;	}
		}
		protected override DockArea DefaultDock
		{
			get	{	return DockArea.Top;	}
		}
		/// <summary>
		/// Gets the number of items that are in this toolbar.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public	int		Length
		{
			get
			{
				return this.items.Length;
			}
		}
		/// <summary>
		/// Gets/sets whether the toolbar shows images/text or just text
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public	bool	ShowImages
		{
			get
			{
				return (flags & DisplayFlags.Flag2) == 0;
			}
			set
			{
				// Writes only Flag2; the next layout and paint pick up the new mode.
				if	(value)
					flags	&=	~DisplayFlags.Flag2;
				else
					flags	|=	DisplayFlags.Flag2;
			}
		}
		/// <summary>
		/// Gets/sets the item that exists at a specified index.
		/// </summary>
		/// <param name="n">The zero-based index of the item.</param>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public	ToolBarItem	this[int n]
		{
			get
			{
				return this.items[n];
			}
			// Replaces the slot in place, lays out and marks the items as persisted without
			// repainting.
			set
			{
				items[n]	=	value;
				value.ToolBar	=	this;
				UpdateLayout ();
				flags	|=	DisplayFlags.Flag3;
			}
		}
		/// <summary>
		/// Gets the ToolBars <see cref="CommandCollection"/> object.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public	CommandCollection	Commands
		{
			get
			{
				return	commands as CommandCollection;
			}
		}
		/// <summary>
		/// Clears all toolbar items in the list.
		/// </summary>
		public	void	Clear ()
		{
			SetItems (null);
		}
		/// <summary>
		/// Removes the toolbar item at the specified index location.
		/// </summary>
		/// <param name="position">Index of item to remove.</param>
		/// <param name="count">Number of items to remove.</param>
		public	void	RemoveAt (int position, int count)
		{
			// Clamps the range to the array end and ignores a start past it. With length 5,
			// position 3 and count 4, removed becomes 5, count 2, tail 0 and the new length 3.
			int	length;
			int	removed;
			int	tail;
			ToolBarItem[]	newItems;

			length	=	items.Length;
			if (position >= length)
			{
				return;
			}
			removed	=	position + count;
			if (removed > length)
			{
				removed	=	length;
			}
			count	=	removed - position;
			tail	=	length - removed;
			newItems	=	new ToolBarItem[length - count];
			Array.Copy (items, 0, newItems, 0, position);
			Array.Copy (items, removed, newItems, position, tail);
			SetItems	(newItems);
		}
		/// <summary>
		/// Removes the toolbar item at the specified index location.
		/// </summary>
		/// <param name="position">Index of item to remove.</param>
		public	void	RemoveAt (int position)
		{
			RemoveAt (position, 1);
		}
		/// <summary>
		/// Inserts a <see cref="ToolBarItem"/> object into the collection at the
		/// specified index location.
		/// </summary>
		/// <param name="position">The zero-based index of the item.</param>
		/// <param name="item">Toolbar item to insert.</param> 
		public	void	Insert (int position, ToolBarItem item)
		{
			// With no items, builds an array of position plus one placeholders, puts the item last
			// and returns without calling SetItems; position 2 gives two placeholders, then the
			// item. Otherwise position is clamped, so 10 on three items appends at index 3.
			ToolBarItem[]	array;
			int				count;

			item.ToolBar	=	this;
			if (items == null)
			{
				items	=	new ToolBarItem[position + 1];
				ResizeItems	(items, 0, position + 1);
				items[position]	=	item;
				return;
			}
			count	=	items.Length;
			position	=	Math.Min	(position, count);
			array	=	new ToolBarItem[count + 1];
			Array.Copy (items, 0, array, 0, position);
			if (position < count)
			{
				Array.Copy (items, position, array, position + 1, count - position);
			}
			array[position]	=	item;
			item.ToolBar	=	this;
			SetItems (array);
		}
		/// <summary>
		/// Retrieves the index location of the specified ToolBarItem element.
		/// </summary>
		/// <returns>The zero-based index of the value parameter, if it is found; otherwise -1.</returns>
		public	int	FindCommand	(CommandId id)
		{
			return FindCommand ((int)id);
		}
		/// <summary>
		/// Retrieves the index location of the toolbar item with the specified command id.
		/// </summary>
		/// <param name="id">The command id to look for.</param>
		/// <returns>The zero-based index of the item, if it is found; otherwise -1.</returns>
		public	int	FindCommand	(int id)
		{
			// Matches on CommandId rather than the CommandIndex used by FindItem, returning the
			// first match, or -1 when nothing matches or there are no items.
			int	length;
			ToolBarItem[] items;
			int	index;
			int	result;

			length	=	0;
			items	=	this.items;
			if	(items != null)
			{
				length	=	items.Length;
			}
			index	=	0;
			result	=	-1;
			while (index < length)
			{
				ToolBarItem	item;

				item	=	items[index];
				if	(item.CommandId == id)
				{
					result	=	index;
					break;
				}
				index++;
			}
			return result;
		}
	}
}
