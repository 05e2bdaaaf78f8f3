/*
 * Lays out and draws a grid of rows, with an optional header row, on an XNA SpriteBatch, using bar
 * and corner sprites from the game's AppSprites for borders and dividers. Callers first fix the
 * column count with setNumColumns or setColumnHeaders, then attach renderers, then add, insert or
 * replace rows. Each call that changes the column widths or the row count runs recalcDimensions,
 * so draw can read cached totals. draw is called each frame inside a begun SpriteBatch, and only
 * draws cell text directly for strings, floats and ints. Other cell types need an
 * ITableCellRenderer.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Text;
using PlatformUtil;

namespace Quickball.GraphicsObjects {
    /// <summary>
    /// Column state lives in parallel arrays (_columnWidths, _rightJustifyHeader, _renderers,
    /// _columnHeaders) indexed by column, all expected to hold _columns entries.
    /// </summary>
    public class TableFrame
    {

        /// <summary>
        /// Used as the gray level of the background, so the panel is a dark gray scaled by the
        /// background alpha.
        /// </summary>
        protected const float BG_COLOR_SHADE = 0.125f;
        public const int BAR_SIZE = 8;
        /// <summary>
        /// Default number of decimal places shown for float cells; it is applied through the
        /// FloatPrecision setter in the constructor.
        /// </summary>
        protected const int DEFAULT_FLOAT_PRECISION = 2;

        public static readonly Color DEFAULT_HEADER_COLOR = new Color( 64, 64, 128 );

        protected static readonly Vector2 SHADOW_OFFSET = new Vector2( 2, 2 );
        protected static readonly Color DEFAULT_TEXT_COLOR = Color.White;
        protected static readonly Color SELECTED_ROW_COLOR = new Color( (int)0xA4, (int)0x00, (int)0x00 );

        protected SpriteBatch _spriteBatch;
		
		protected Point _position;
		protected float _bgAlpha;
        protected bool _bTextShadow;
		
		protected string[] _columnHeaders;
		protected int _columns;
		protected int _rows;
        protected int[] _columnWidths;
		protected bool[] _rightJustifyHeader;

		protected ITableCellRenderer[] _renderers;

        /// <summary>
        /// Text height plus vertical padding and, with shadows, the shadow drop; each full row band
        /// adds BAR_SIZE and the vertical padding again on top of this.
        /// </summary>
        protected int _rowHeight;
        protected int _horizCellPadding, _vertCellPadding;
        /// <summary>
        /// Cached pixel size of the whole frame, refreshed only by recalcDimensions and read by
        /// draw.
        /// </summary>
        protected int _totalWidth, _totalHeight;
		
		protected SpriteFont _font;
		protected List<TableData> _tableData;
        protected int _floatPrecision;
        /// <summary>
        /// Composite format string built by FloatPrecision; it is rebuilt whenever the precision
        /// changes.
        /// </summary>
        protected StringBuilder _strFloatFormatString;
		
		/// <summary>
		/// -1 means no row is highlighted; draw only highlights when this is above -1, and setting
		/// it is not range-checked.
		/// </summary>
		protected int _selectedRow;
        protected Color _headerColor;
        protected bool _useHeaderColor;

		
		public TableFrame( SpriteBatch spriteBatch, Point topLeftPosition, float bgAlpha, SpriteFont font, 
                bool bTextShadow, int horizCellPadding, int vertCellPadding )
		{
            _spriteBatch = spriteBatch;
			_position = topLeftPosition;
			_bgAlpha = bgAlpha;
            _bTextShadow = bTextShadow;
			
			_font = font;
            _horizCellPadding = horizCellPadding;
            _vertCellPadding = vertCellPadding;
			
			_tableData = new List<TableData>();
			
			// A one-entry placeholder so width lookups have an array before the column count is
			// set; setNumColumns or setColumnHeaders replaces it.
			_columnWidths = new int[1];
			
			_selectedRow = -1;

            this.FloatPrecision = DEFAULT_FLOAT_PRECISION;

            // "TEST" is measured only for its line height. For example, a 20-pixel font with
            // padding 2 and shadows gives 20 + 4 + 2 = 26.
            _rowHeight = (int)font.MeasureString( "TEST" ).Y + ( 2 * vertCellPadding ) + ( bTextShadow ? (int)SHADOW_OFFSET.Y : 0 ); ;

            _useHeaderColor = false;
		}
		
		
		public Color HeaderColor
		{
			get { return _headerColor; }
		}
		
		public int SelectedRow
		{
			get { return _selectedRow; }
			set { _selectedRow = value; }
		}

		public bool[] RightJustifyHeader
		{
			get { return _rightJustifyHeader; }
			set { _rightJustifyHeader = value; }
		}

        public int NumRows
        {
            get { return _tableData.Count; }
        }

        public int FloatPrecision
        {
            get { return _floatPrecision; }
            // Builds the format from the digit count: 2 gives "{0:0.00}", while 0 or any negative
            // value gives "{0:0}", since the loop then never runs.
            set
            {
                _floatPrecision = value;
                _strFloatFormatString = new StringBuilder( "{0:0" );

                if (_floatPrecision > 0)
                    _strFloatFormatString.Append( "." );

                for (int i = 0; i < _floatPrecision; ++i)
                {
                    _strFloatFormatString.Append( "0" );
                }

                _strFloatFormatString.Append( "}" );
            }
        }

        public void setHeaderColor( Color color )
        {
            _headerColor = color;

            _useHeaderColor = true;
        }

        public void clearHeaderColor()
        {
            _useHeaderColor = false;
        }
		
		
		/// <summary>
		/// Reallocates the widths and renderers to zero widths and no renderers, but leaves headers
		/// and justification flags as they were.
		/// </summary>
		public void setNumColumns( int columns )
		{
			_columns = columns;
            _columnWidths = new int[_columns];

            _renderers = new ITableCellRenderer[_columns];
		}


		/// <summary>
		/// Widths grow to fit each header but never shrink here; they are only reset to zero when
		/// the column count changes. Justification flags and renderers are reset, so setRenderer
		/// and RightJustifyHeader changes must come after this call.
		/// </summary>
		public void setColumnHeaders( string[] columnHeaders )
		{
			_columns = columnHeaders.Length;
			
			_columnHeaders = new string[columnHeaders.Length];
			for (int i = 0; i < _columnHeaders.Length; ++i)
			    _columnHeaders[i] = columnHeaders[i];

            if (_columnWidths.Length != _columns)
            {
                _columnWidths = new int[_columns];
            }

            for (int i = 0; i < _columns; ++i)
            {
                // Header width plus horizontal padding on both sides plus the shadow drop, the
                // same measure used by setColumnHeader.
                int w = (int)_font.MeasureString( columnHeaders[i] ).X + ( 2 * _horizCellPadding ) + ( _bTextShadow ? (int)SHADOW_OFFSET.X : 0 );
                if (w > _columnWidths[i])
                    _columnWidths[i] = w;
			}

            _rightJustifyHeader = new bool[_columns];
            for (int i = 0; i < _columns; i++)
                _rightJustifyHeader[i] = false;

            _renderers = new ITableCellRenderer[_columns];

            recalcDimensions();
		}

        /// <summary>
        /// Needs setColumnHeaders to have run first so the header array exists. The width only
        /// widens to fit the new text, and dimensions are recalculated only when it does.
        /// </summary>
        public void setColumnHeader( int column, string header )
        {
            int width = (int)_font.MeasureString( header ).X + ( 2 * _horizCellPadding ) + ( _bTextShadow ? (int)SHADOW_OFFSET.X : 0 );
            if (width > _columnWidths[column]) {
                _columnWidths[column] = width;
                recalcDimensions();
			}
			
			_columnHeaders[column] = header;
		}
		
		/// <summary>
		/// Unlike the header methods this sets the width outright, so it can also shrink a column
		/// below its header text.
		/// </summary>
		public void setColumnWidth( int column, int width )
		{
            if (_columnWidths != null)
            {
                _columnWidths[column] = width;
            }

            recalcDimensions();
		}

        /// <summary>
        /// Renderers are cleared by setNumColumns and setColumnHeaders, so attach them after those
        /// calls.
        /// </summary>
        public void setRenderer( int column, ITableCellRenderer renderer )
        {
            if (column < 0 || column >= _columns)
                throw new InvalidOperationException( string.Format( "Illegal column index: {0} given, {1} rows in table.", column, _columns ) );

            _renderers[column] = renderer;
        }
		
		public void addData( params object[] data )
		{
			addData( data, DEFAULT_TEXT_COLOR );
		}
		
		/// <summary>
		/// Rows must have exactly one value per column; a mismatch throws instead of padding or
		/// truncating.
		/// </summary>
		public void addData( object[] data, Color color )
		{
			if (data.Length != _columns)
                throw new InvalidOperationException( string.Format( "Incorrent number of elements: {0} given, {1} columns in table.", data.Length, _columns ) );
			
			TableData tableData = new TableData( data, color );
			
			_tableData.Add( tableData );

            recalcDimensions();
		}
		
		public void setData( int row, params object[] data )
		{
			setData( row, data, DEFAULT_TEXT_COLOR );
		}
		
		/// <summary>
		/// Replaces a whole row in place. The row count is unchanged, so no dimension recalculation
		/// is needed.
		/// </summary>
		public void setData( int row, object[] data, Color color )
		{
		    if (row < 0 || row >= _tableData.Count)
                throw new InvalidOperationException( string.Format( "Illegal row index: {0} given, {1} rows in table.", row, _tableData.Count ) );
		            
		    if (data.Length != _columns)
                throw new InvalidOperationException( string.Format( "Incorrent number of elements: {0} given, {1} columns in table.", data.Length, _columns ) );
	            
	        _tableData[row] = new TableData( data, color );
		}

        /// <summary>
        /// Changes one cell inside the existing row's data array and keeps that row's colour.
        /// </summary>
        public void setData( int column, int row, object data )
        {
            if (row < 0 || row >= _tableData.Count )
                throw new InvalidOperationException( string.Format( "Illegal row index: {0} given, {1} rows in table.", row, _tableData.Count ) );

            if (column < 0 || column >= _columns )
                throw new InvalidOperationException( string.Format( "Illegal column index: {0} given, {1} rows in table.", column, _columns ) );

            _tableData[row].Data[column] = data;
        }
		
		public void insertData( int row, object[] data )
		{
			insertData( row, data, DEFAULT_TEXT_COLOR );
		}
		
		public void insertData( int row, object[] data, Color color )
		{
            // Row may equal the current count, which appends at the end, whereas setData requires
            // an existing row.
            if (row < 0 || row > _tableData.Count)
                throw new InvalidOperationException( string.Format( "Illegal row index: {0} given, {1} rows in table.", row, _tableData.Count ) );
		    
		    if (data.Length != _columns)
                throw new InvalidOperationException( string.Format( "Incorrent number of elements: {0} given, {1} columns in table.", data.Length, _columns ) );
	        
	        _tableData.Insert( row, new TableData( data, color ) );

            recalcDimensions();
		}

        /// <summary>
        /// Width is one leading bar plus, per column, a bar, the stored width and both paddings;
        /// for example, widths 50 and 70 with padding 3 give 8 + 64 + 84 = 156. Height is one bar
        /// plus one band per data row, plus one more band when headers exist. With a 20-pixel row
        /// height and padding 2 each band is 32, so 3 rows with headers give 8 + 96 + 32 = 136.
        /// </summary>
        protected void recalcDimensions()
        {
            _totalWidth = BAR_SIZE;
            for (int i = 0; i < _columns; ++i)
            {
                _totalWidth += BAR_SIZE + _columnWidths[i] + (2 * _horizCellPadding);
            }

            _totalHeight = BAR_SIZE + (_tableData.Count * (_rowHeight + BAR_SIZE + (2*_vertCellPadding)) );
            if (_columnHeaders != null)
            {
                _totalHeight += (_rowHeight + BAR_SIZE + (2 * _vertCellPadding) );
            }
        }

		public void draw()
		{
            draw( Point.Zero, 1.0f );
		}
		
		/// <summary>
		/// The offset shifts the whole frame from its stored position. The alpha fades borders,
		/// text and background together, and the background is further scaled by the constructor's
		/// bgAlpha.
		/// </summary>
		public void draw( Point offset, float alpha )
		{
			AppSprites appSprites = QuickballGame.getInstance().AppSprites;
			
			Color drawColor = new Color( 1.0f, 1.0f, 1.0f, alpha );
			
			Rectangle drawRect = new Rectangle( _position.X, _position.Y, _totalWidth, _totalHeight );
            drawRect.X += offset.X;
            drawRect.Y += offset.Y;
			
			_spriteBatch.Draw( appSprites.Square, drawRect, 
					new Color(BG_COLOR_SHADE, BG_COLOR_SHADE, BG_COLOR_SHADE, _bgAlpha*alpha) );

            if (_useHeaderColor)
            {
                // The header band sits just under the top bar and spans the full width; the border
                // bars drawn afterwards cover its edges.
                Rectangle headerRect = new Rectangle( drawRect.X, drawRect.Y + BAR_SIZE, _totalWidth, _rowHeight + (2*_vertCellPadding) );
                _spriteBatch.Draw( appSprites.Square, headerRect,
                        new Color( _headerColor.R / 255f, _headerColor.G / 255f, _headerColor.B / 255f, _bgAlpha * alpha ) );
            }
			
			// save y location of top of first row
			int top = BAR_SIZE + drawRect.Y;
			
			// Also reused later as the left edge for the selection highlight.
			int left = BAR_SIZE + drawRect.X;
			
			if (_selectedRow > -1)
			{
                // Adding 1 skips the header band when headers are present. For example, with
                // headers and a band of 32 pixels, row 0 starts
                // 32 pixels below the top bar.
                top += (BAR_SIZE + _rowHeight + (2 * _vertCellPadding)) * (_selectedRow + (_columnHeaders != null ? 1 : 0));
				Rectangle selectedRect = new Rectangle( left, top, _totalWidth - BAR_SIZE, _rowHeight + ( 2 * _vertCellPadding ) );
                // The highlight fades using the value TimeHelper returns for a 600 interval,
                // scaled by 0.6 and the caller's alpha. The red, green and blue values are
                // multiplied by that same value as the alpha.
                float fPulseAlpha = TimeHelper.getIntervalPct( 600 ) * 0.6f * alpha;
                Color c = SELECTED_ROW_COLOR;
				Color selColor = new Color( (c.R/255f) * fPulseAlpha, (SELECTED_ROW_COLOR.G/255f) * fPulseAlpha, (SELECTED_ROW_COLOR.B/255f) * fPulseAlpha, fPulseAlpha );
				_spriteBatch.Draw( appSprites.Square, selectedRect, selColor );
			}
			
			//
			// Draw outer bars
			//
			_spriteBatch.Draw( appSprites.ThinBarNW, new Vector2( drawRect.X, drawRect.Y ), drawColor );
			// Corner pieces are placed BAR_SIZE in from the right and bottom edges so each
			// BAR_SIZE-square sprite ends flush with the frame.
			_spriteBatch.Draw( appSprites.ThinBarNE, new Vector2( drawRect.X + drawRect.Width - BAR_SIZE, drawRect.Y ), drawColor );
			_spriteBatch.Draw( appSprites.ThinBarSW, new Vector2( drawRect.X, drawRect.Y + drawRect.Height - BAR_SIZE ), drawColor );
			_spriteBatch.Draw( appSprites.ThinBarSE, new Vector2( drawRect.X + drawRect.Width - BAR_SIZE, drawRect.Y + drawRect.Height - BAR_SIZE ), drawColor );
			_spriteBatch.Draw( appSprites.BarVert, new Rectangle( drawRect.X, drawRect.Y + BAR_SIZE, BAR_SIZE, drawRect.Height - (2*BAR_SIZE) ), drawColor );
			_spriteBatch.Draw( appSprites.BarVert, new Rectangle( drawRect.X + drawRect.Width - BAR_SIZE, drawRect.Y + BAR_SIZE, BAR_SIZE, drawRect.Height - (2*BAR_SIZE) ), drawColor );
			_spriteBatch.Draw( appSprites.BarHoriz, new Rectangle( drawRect.X + BAR_SIZE, drawRect.Y, drawRect.Width - (2*BAR_SIZE), BAR_SIZE), new Color( 1.0f, 1.0f, 1.0f, alpha ) );
			_spriteBatch.Draw( appSprites.BarHoriz, new Rectangle( drawRect.X + BAR_SIZE, drawRect.Y + drawRect.Height - BAR_SIZE, drawRect.Width - (2*BAR_SIZE), BAR_SIZE), drawColor );
			
			//
			// Draw vertical column dividors
			//
			int columnDividorY = drawRect.X;
			// Only columns minus one inner dividers are drawn; the outer vertical bars close the
			// first and last columns. Each divider is a T-piece at the top and bottom joined by a
			// vertical bar, and its x position builds up with the same per-column step used by
			// recalcDimensions.
			for (int i = 0; i < _columns - 1; ++i)
			{
			    columnDividorY += _columnWidths[i] + BAR_SIZE + 2*_horizCellPadding;
				_spriteBatch.Draw( appSprites.ThinBarDownT, new Vector2( columnDividorY, drawRect.Y), drawColor);
				_spriteBatch.Draw( appSprites.ThinBarUpT, new Vector2( columnDividorY, drawRect.Y + _totalHeight - BAR_SIZE), drawColor);
				_spriteBatch.Draw( appSprites.BarVert, new Rectangle( columnDividorY, drawRect.Y + BAR_SIZE, BAR_SIZE, drawRect.Height - (2*BAR_SIZE)), drawColor);
			}
			
			//
			// Draw horizontal row dividors
			//
			int rowDividorY = drawRect.Y;
			// One divider per data row, each a band below the previous one, starting from the
			// frame top. Each has T-pieces at both ends, a horizontal bar, and cross pieces where
			// it meets the inner column dividers.
			for (int i = 0; i < _tableData.Count; ++i)
			{
			    rowDividorY += _rowHeight + BAR_SIZE + 2*_vertCellPadding;
				_spriteBatch.Draw( appSprites.ThinBarRightT, new Vector2( drawRect.X, rowDividorY), drawColor);
				_spriteBatch.Draw( appSprites.ThinBarLeftT, new Vector2( drawRect.X + _totalWidth - BAR_SIZE, rowDividorY), drawColor);
				_spriteBatch.Draw( appSprites.BarHoriz, new Rectangle( drawRect.X + BAR_SIZE, rowDividorY, drawRect.Width - (2*BAR_SIZE), BAR_SIZE), drawColor);
				
				int columnDivY = drawRect.X;
				for (int j = 0; j < _columns - 1; ++j)
				{
				    columnDivY += _columnWidths[j] + BAR_SIZE + 2*_horizCellPadding;
					_spriteBatch.Draw( appSprites.ThinBarCross, new Vector2( columnDivY, rowDividorY), Color.White);
				}
			}
			
			//
			// Draw header stuffs
			//
	        top = BAR_SIZE + _vertCellPadding + drawRect.Y;
			// Header text starts inside the padding. A right-justified header moves right by the
			// column width minus its text width, and the shadow is drawn first so the text covers
			// it.
			if (_columnHeaders != null)
			{
			    left = BAR_SIZE + _horizCellPadding + drawRect.X;
				for(int i = 0; i < _columns; ++i)
				{
					Vector2 pos = new Vector2( left, top );
					
					if (_rightJustifyHeader[i])
					{
						int textSize = (int)_font.MeasureString( _columnHeaders[i] ).X;
						pos.X += _columnWidths[i] - (textSize);
					}
						
                    if (_bTextShadow)
                        _spriteBatch.DrawString( _font, _columnHeaders[i], pos + SHADOW_OFFSET, Color.Black );
					_spriteBatch.DrawString( _font, _columnHeaders[i], pos, drawColor );
					left += _columnWidths[i] + BAR_SIZE + 2*_horizCellPadding;
				}
                // Moves down past the header band so data rows start below it; without headers the
                // first row starts at the padded top.
                top += BAR_SIZE + _rowHeight + (2 * _vertCellPadding);
			}
			
			//
			// Draw contents
			//
			foreach( TableData row in _tableData )
			{
                left = BAR_SIZE + _horizCellPadding + drawRect.X;
				for(int i = 0; i < _columns; ++i)
				{
					Vector2 pos = new Vector2( left, top );
					
					object o = row.Data[i];
					
					// A renderer gets the full cell area including padding, because the rectangle
					// is moved back by the padding and widened by twice it. Otherwise the built-in
					// text drawing is used.
					if (_renderers != null && _renderers[i] != null)
					{
						_renderers[i].drawCell( _spriteBatch, o, new Rectangle((int)pos.X - _horizCellPadding, (int)pos.Y - _vertCellPadding, _columnWidths[i] + (2*_horizCellPadding), _rowHeight + ( 2 * _vertCellPadding ) ), row.RowColor );
					}
					else
					{
						drawCellText( i, pos, o, row.RowColor );
					}
					
					left += _columnWidths[i] + BAR_SIZE + (2*_horizCellPadding);
				}
                top += BAR_SIZE + _rowHeight + ( 2 * _vertCellPadding );
			}
		}

        /// <summary>
        /// Strings are drawn left-aligned. Floats and ints are right-aligned by moving right by the
        /// column width minus the text width; for example, width 60 and text 24 shift the text 36
        /// pixels. Values of any other type draw nothing.
        /// </summary>
        public void drawCellText( int col, Vector2 vPos, object o, Color color )
        {
            if (o is string)
            {
                if (_bTextShadow)
                    _spriteBatch.DrawString( _font, o.ToString(), vPos + SHADOW_OFFSET, Color.Black );
                _spriteBatch.DrawString( _font, o.ToString(), vPos, color );
            }
            else if (o is float)
            {
                // Uses the format built by FloatPrecision, so with precision 2 the value 3.14159
                // shows as 3.14.
                string sz = string.Format( _strFloatFormatString.ToString(), o );

                vPos.X += _columnWidths[col] - _font.MeasureString( sz ).X;

                if (_bTextShadow)
                    _spriteBatch.DrawString( _font, sz, vPos + SHADOW_OFFSET, Color.Black );
                _spriteBatch.DrawString( _font, sz, vPos, color );
            }
            else if (o is int)
            {
                string sz = o.ToString();
                vPos.X += _columnWidths[col] - _font.MeasureString( sz ).X;
                if (_bTextShadow)
                    _spriteBatch.DrawString( _font, sz, vPos + SHADOW_OFFSET, Color.Black );
                _spriteBatch.DrawString( _font, sz, vPos, color );
            }
        }
} /* EOF Class TableFrame */
} /* EOF Namespace Quickball.GraphicsObjects */
