/*
 * An owner-drawn WinForms button that stretches one of four images over its client area and draws
 * centered text on top. The mouse and enable-change handlers set the shared state field and call
 * Invalidate. OnPaint then chooses the image for that state, and falls back to the normal image
 * when the state's own image is null. The image setters repaint only while the state they belong
 * to is current. IButtonControl support stores the dialog result and default flag, and
 * PerformClick raises Click while the control is enabled.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;
	
namespace Cartographer
{
	public class ImageButton : Control, IButtonControl
	{
		/// <summary>
		/// The mouse and enable handlers write this, and OnPaint and the image setters read it.
		/// </summary>
		private ButtonState state = ButtonState.Normal;
		private Image normalImage;
		private Image disabledImage;
		private Image overImage;
		private Image pressedImage;
		private DialogResult dialogResult = DialogResult.None;  
		private bool isDefault;
		/// <summary>
		/// Applied only while Pressed; for example (1,1) shifts the text one pixel right and down.
		/// </summary>
		private Size textOffset;
		private System.ComponentModel.Container components = null;

		public ImageButton()
		{
			InitializeComponent();
		}
	
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.Name = "ImageButton";
			this.Size = new System.Drawing.Size(32, 32);
		}
		#endregion
	
		/// <summary>
		/// Takes client coordinates and excludes the right and bottom edges, so a width of 32
		/// accepts x from 0 to 31.
		/// </summary>
		private bool InClient(int x, int y)
		{
			if (0 <= x && x < ClientRectangle.Width && 0 <= y && y < ClientRectangle.Height)
				return true;
			return false;
		}

		public Image NormalImage
		{
			get { return normalImage; }
			set
			{
				// The same reference returns early and skips a needless repaint.
				if (normalImage == value)
					return;
				
				normalImage = value;
				
				switch (state)
				{
					case ButtonState.Normal:
						Invalidate();
					break;
				}
			}
		}
		
		public Image DisabledImage
		{
			get { return disabledImage; }
			set
			{
				if (disabledImage == value)
					return;
				
				disabledImage = value;
				
				switch (state)
				{
					case ButtonState.Disabled:
						Invalidate();
					break;
				}
			}
		}
		
		public Image OverImage
		{
			get { return overImage; }
			set
			{
				if (overImage == value)
					return;
				
				overImage = value;
				
				switch (state)
				{
					case ButtonState.Over:
						Invalidate();
					break;
				}
			}
		}
		
		public Image PressedImage
		{
			get { return pressedImage; }
			set
			{
				if (pressedImage == value)
					return;
				
				pressedImage = value;
				
				switch (state)
				{
					case ButtonState.Pressed:
						Invalidate();
					break;
				}
			}
		}
		
		[
		Browsable(true),
		DefaultValue(null)
		]
		public override string Text
		{
			get { return base.Text; }
			set { base.Text = value; }
		}
		
		public Size TextOffset
		{
			get { return textOffset; }
			set
			{
				// Not invalidated here, so a new offset shows at the next repaint.
				textOffset = value;
			}
		}
		
		public ButtonState ButtonState
		{
			get { return state; }
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			state = ButtonState.Over;
			
			Invalidate();
			
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			state = ButtonState.Normal;
			
			Invalidate();
			
			base.OnMouseLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Capturing keeps mouse messages coming here while the button is held, so OnMouseUp
			// still fires if it is released outside.
			Capture = true;
			
			state = ButtonState.Pressed;
			
			Invalidate();
			
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{	
			Capture = false;
			
			if (state != ButtonState.Disabled)
			{
				// The state becomes Over if the release happens inside the control and Normal
				// otherwise; a Disabled state is left as it is.
				state = InClient(e.X, e.Y) ? ButtonState.Over : ButtonState.Normal;
				
				Invalidate();
			}
				
			base.OnMouseUp(e);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			// Re-enabling always gives Normal, even with the pointer inside, until the next mouse
			// enter.
			state = Enabled ? ButtonState.Normal : ButtonState.Disabled;
			
			Invalidate();
			
			base.OnEnabledChanged(e);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			Invalidate();
			
			base.OnTextChanged(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// This is the default for Normal and for any state whose image is null.
			Image img = NormalImage;
			
			switch (state)
			{
				case ButtonState.Over:
					if (overImage != null)
						img = overImage;
				break;
				case ButtonState.Pressed:
					if (pressedImage != null)
						img = pressedImage;
				break;
				case ButtonState.Disabled:
					if (disabledImage != null)
						img = disabledImage;
				break;
			}

			// Clearing first keeps the previous frame from showing when there is no image or the
			// image is transparent.
			e.Graphics.Clear(this.BackColor);
			
			/*
			 * Draw the image, if any
			 */
			if (img != null)
			{
				Rectangle src = new Rectangle(0, 0, img.Width, img.Height);
				// The whole image is scaled to the client size without keeping its aspect ratio,
				// so a 16x16 image on a 32x32 button draws at twice its size.
				Rectangle dst = new Rectangle(0, 0, ClientRectangle.Width, ClientRectangle.Height);
				
				e.Graphics.DrawImage(img, dst, src, GraphicsUnit.Pixel);
			}
			
			/*
			 * Draw the text, if any
			 */
			if (Text != null && Text.Length > 0)
			{
				Brush b = new SolidBrush(ForeColor);
				SizeF size = e.Graphics.MeasureString(Text, Font);
				
				// Centers the text; width 32 with a text width of 20 gives x = 6.
				Point pt = new Point((int)((ClientRectangle.Width - size.Width) / 2), (int)((ClientRectangle.Height - size.Height) / 2));
				
				if (state == ButtonState.Pressed)
				{
					pt.X += textOffset.Width;
					pt.Y += textOffset.Height;
				}
					
				e.Graphics.DrawString(Text, Font, b, pt.X, pt.Y);
				
				b.Dispose();
			}
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);

			if (Parent != null)
				BackColor = Parent.BackColor;
		}

		public DialogResult DialogResult
		{
			set{ dialogResult = value; }
			get{ return dialogResult; }
		}

		public void NotifyDefault(bool value)
		{
			// Stores the flag and repaints whether or not it changed.
			if (isDefault != value)
			{
				isDefault = value;
			}

			Invalidate();
		}

		public void PerformClick()
		{
			// A disabled button ignores programmatic clicks.
			if (Enabled)
			{
				OnClick(EventArgs.Empty);
			}
		}

	}
	
}
