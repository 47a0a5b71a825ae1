/*
 * Runs a tile-matching solitaire on a WinForms control. Deal builds 144 positions from a layout
 * and shuffles four copies of 36 faces with a Random seeded by the game number. The player's taps
 * or a timer then remove pairs of free tiles that share a face. Take checks and records each move
 * in _moves, which Undo rewinds and SaveToFile and LoadFromFile write out and replay. Moved and
 * ShowBoard then update the status bar, the statistics in Settings and the clock. Until New or
 * LoadFromFile deals, _faces stays null, so painting and taps do nothing.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SmartMahjongg
{
	/// <summary>
	/// The game: the board of 144 tiles, the moves and the clock.
	/// </summary>
	public class MahjonggCore : Control
	{
		/// <summary>
		/// Every layout in Positions yields exactly this many positions (Flat 16x9, Pyramid
		/// 80+48+16, Turrets 96+48), and the loops index _positions from 0 to 143.
		/// </summary>
		private const int Tiles = 144;
		/// <summary>
		/// Each face is dealt 144/36 = 4 times, and the tileset image is cut into this many
		/// equal-width slices.
		/// </summary>
		private const int Faces = 36;
		private const int Shift = 4;	// pixels each layer lies up and left of the one below

		private StatusBar _statusbar;
		private string _tileset;
		private string _layout;
		private Bitmap _tilesetImage;
		private int[][] _positions;	// column, row and layer of each tile
		private int _columns;
		private int _rows;
		private int _layers;
		/// <summary>
		/// Face of each tile, indexed like _positions; it stays null until the first deal, which
		/// OnPaint and OnMouseDown check.
		/// </summary>
		private int[] _faces;
		private bool[] _removed;
		/// <summary>
		/// Each entry is an int[2] of tile numbers in the order they were taken; twice the count is
		/// the number of tiles removed, which is also the score.
		/// </summary>
		private ArrayList _moves;
		private int _gamenumber;
		/// <summary>
		/// -1 when nothing is selected.
		/// </summary>
		private int _selected;
		/// <summary>
		/// The two tiles ShowHint marks, or null; any tap or board refresh clears it.
		/// </summary>
		private int[] _hint;
		private bool _pause;
		private bool _running;
		/// <summary>
		/// Holds the time up to _since; while _running is set, the span since _since has not been
		/// added yet.
		/// </summary>
		private double _seconds;
		private DateTime _since;
		/// <summary>
		/// Drives autoplay; a WinForms timer ticks on the UI thread, so ticks only run while
		/// messages are pumped.
		/// </summary>
		private System.Windows.Forms.Timer _timer;

		public MahjonggCore(Size size)
		{
			LogManager.Write("Enter MahjonggCore.MahjonggCore()");

			Size = size;
			BackColor = Color.DarkGreen;
			DoubleBuffered = true;
			_moves = new ArrayList();
			_timer = new System.Windows.Forms.Timer();
			_timer.Interval = 500;
			_timer.Tick += new EventHandler(timer_Tick);
			// The tileset bitmap loads at once; the layout only takes effect at the next deal.
			Tileset = Settings.Tileset;
			Layout = Settings.Layout;

			LogManager.Write("Quit MahjonggCore.MahjonggCore()");
		}

		public StatusBar Statusbar
		{
			get { return _statusbar; }
			set { _statusbar = value; }
		}

		public string Tileset
		{
			get { return _tileset; }
			set
			{
				_tileset = value;
				// Bitmap(Type, string) reads a resource embedded under the type's namespace, e.g.
				// value "a" gives tileseta.png.
				_tilesetImage = new Bitmap(typeof(MahjonggCore), "tileset" + value + ".png");
			}
		}

		/// <summary>
		/// Hides Control's Layout event with a plain string, one of "0", "1" or "2" as Positions
		/// accepts; setting it does not redeal.
		/// </summary>
		public new string Layout
		{
			get { return _layout; }
			set { _layout = value; }
		}

		public bool IsPause
		{
			get { return _pause; }
		}

		public bool IsAutoplay
		{
			// timer_Tick turns the timer off itself once no pair is left, so this also goes false
			// then.
			get { return _timer.Enabled; }
		}

		public void New(int gamenumber)
		{
			LogManager.Write("Enter MahjonggCore.New()");

			Deal(gamenumber, _layout);
			Settings.GamesStarted++;
			ShowBoard();

			LogManager.Write("Quit MahjonggCore.New()");
		}

		public void Undo()
		{
			LogManager.Write("Enter MahjonggCore.Undo()");

			if (_moves.Count > 0)
			{
				// Only the latest move comes back; its two tiles are just marked present again,
				// since their positions and faces never changed.
				int[] move = (int[])_moves[_moves.Count - 1];
				_moves.RemoveAt(_moves.Count - 1);
				_removed[move[0]] = false;
				_removed[move[1]] = false;
				// Counted only when a move was actually undone; with an empty stack nothing
				// changes.
				Settings.UsedUndos++;
				// After undoing a winning move, ShowBoard's Clock restarts the clock, because
				// fewer than 144 tiles are then removed.
				ShowBoard();
			}

			LogManager.Write("Quit MahjonggCore.Undo()");
		}

		public void Pause()
		{
			LogManager.Write("Enter MahjonggCore.Pause()");

			// Clock runs after the flip: it first charges the span up to now using the old
			// _running, then sets _running from the new pause state.
			_pause = !_pause;
			Clock();
			Invalidate();

			LogManager.Write("Quit MahjonggCore.Pause()");
		}

		public void Autoplay()
		{
			LogManager.Write("Enter MahjonggCore.Autoplay()");

			if (_timer.Enabled)
			{
				AutoplayAbort(false);
			}
			else
			{
				_timer.Enabled = true;
			}

			LogManager.Write("Quit MahjonggCore.Autoplay()");
		}

		public void AutoplayAbort(bool quit)
		{
			LogManager.Write("Enter MahjonggCore.AutoplayAbort()");

			// With quit set, only the repaint is skipped; the board stays as the last tick left
			// it.
			_timer.Enabled = false;
			if (!quit)
			{
				Invalidate();
			}

			LogManager.Write("Quit MahjonggCore.AutoplayAbort()");
		}

		public void RefreshTileset()
		{
			LogManager.Write("Enter MahjonggCore.RefreshTileset()");

			Invalidate();

			LogManager.Write("Quit MahjonggCore.RefreshTileset()");
		}

		public void CountMoves()
		{
			LogManager.Write("Enter MahjonggCore.CountMoves()");

			// Counts pairs, not moves: four free tiles of one face give 6 pairs.
			int count = FreePairs().Count;
			if (count == 0)
			{
				Notice(Settings.GetString("messageNoMoreMoves"));
			}
			else
			{
				Notice(string.Format(Settings.GetString("messageMoves"), count));
			}

			LogManager.Write("Quit MahjonggCore.CountMoves()");
		}

		public void ShowHint()
		{
			LogManager.Write("Enter MahjonggCore.ShowHint()");

			ArrayList pairs = FreePairs();
			if (pairs.Count == 0)
			{
				Notice(Settings.GetString("messageNoMoreMoves"));
			}
			else
			{
				// FreePairs lists pairs by ascending tile number, so the hint is the
				// lowest-numbered free match, the same pair autoplay would take.
				_hint = (int[])pairs[0];
				Settings.UsedHints++;
				Invalidate();
			}

			LogManager.Write("Quit MahjonggCore.ShowHint()");
		}

		/// <summary>
		/// Writes the game number, the layout, the seconds so far and the moves, a line each.
		/// </summary>
		public void SaveToFile(string path)
		{
			LogManager.Write("Enter MahjonggCore.SaveToFile()");

			try
			{
				using (StreamWriter writer = new StreamWriter(path))
				{
					writer.WriteLine(_gamenumber);
					writer.WriteLine(_layout);
					// Seconds truncates to whole seconds and includes the running span.
					writer.WriteLine(Seconds);
					foreach (int[] move in _moves)
					{
						writer.WriteLine("{0} {1}", move[0], move[1]);
					}
				}
			}
			catch (Exception ex)
			{
				LogManager.Write("Unable to save the game : " + ex.Message);
			}

			LogManager.Write("Quit MahjonggCore.SaveToFile()");
		}

		/// <summary>
		/// Deals and replays a game written by SaveToFile.
		/// </summary>
		/// <returns>the game number, or -1 when the file can't be read back whole</returns>
		public int LoadFromFile(string path)
		{
			LogManager.Write("Enter MahjonggCore.LoadFromFile()");

			try
			{
				string[] lines = File.ReadAllLines(path);
				// Dealing from the saved number and layout rebuilds the same faces, so replaying
				// the saved tile numbers restores the board.
				Deal(int.Parse(lines[0]), lines[1]);
				// Lines from index 3 on hold moves as "a b"; each replay goes through Take, so a
				// pair that isn't free and matching at its turn ends the load.
				for (int i = 3; i < lines.Length; i++)
				{
					string[] move = lines[i].Split(' ');
					if (!Take(int.Parse(move[0]), int.Parse(move[1])))
					{
						throw new FormatException("Move " + lines[i] + " is not possible");
					}
				}
				// Set after Deal, which zeroes it; ShowBoard below then starts the clock from this
				// value, because Deal left _running false.
				_seconds = int.Parse(lines[2]);
			}
			catch (Exception ex)
			{
				LogManager.Write("Unable to load the game : " + ex.Message);
				// On failure ShowBoard is not called, so the board is not refreshed.
				return -1;
			}
			ShowBoard();

			LogManager.Write("Quit MahjonggCore.LoadFromFile()");
			return _gamenumber;
		}

		private static int[][] Positions(string layout)
		{
			ArrayList positions = new ArrayList();
			switch (layout)
			{
				case "0":	// Pyramid
					AddLayer(positions, 0, 0, 10, 8, 0);
					AddLayer(positions, 1, 1, 8, 6, 1);
					AddLayer(positions, 3, 2, 4, 4, 2);
					break;
				case "1":	// Flat
					AddLayer(positions, 0, 0, 16, 9, 0);
					break;
				case "2":	// Turrets
					AddLayer(positions, 0, 0, 12, 8, 0);
					// Towers of 2x2 stand three layers high on each corner of the 12x8 base.
					for (int layer = 1; layer <= 3; layer++)
					{
						AddLayer(positions, 0, 0, 2, 2, layer);
						AddLayer(positions, 10, 0, 2, 2, layer);
						AddLayer(positions, 0, 6, 2, 2, layer);
						AddLayer(positions, 10, 6, 2, 2, layer);
					}
					break;
				default:
					throw new ArgumentException("Unknown layout " + layout);
			}
			return (int[][])positions.ToArray(typeof(int[]));
		}

		/// <summary>
		/// Adds a block row by row, left to right, so in Flat the tile number is row*16 + column;
		/// for example, (5,3) is tile 53.
		/// </summary>
		private static void AddLayer(ArrayList positions, int column, int row, int columns, int rows, int layer)
		{
			for (int r = row; r < row + rows; r++)
			{
				for (int c = column; c < column + columns; c++)
				{
					positions.Add(new int[] { c, r, layer });
				}
			}
		}

		private void Deal(int gamenumber, string layout)
		{
			_positions = Positions(layout);
			_layout = layout;
			_gamenumber = gamenumber;
			// _layers ends as the highest layer index, not a count: 2 for Pyramid, 3 for Turrets,
			// 0 for Flat.
			_columns = _rows = _layers = 0;
			foreach (int[] p in _positions)
			{
				_columns = Math.Max(_columns, p[0] + 1);
				_rows = Math.Max(_rows, p[1] + 1);
				_layers = Math.Max(_layers, p[2]);
			}

			_faces = new int[Tiles];
			for (int i = 0; i < Tiles; i++)
			{
				// The faces 0..35 repeated four times, before the shuffle.
				_faces[i] = i % Faces;
			}
			Random random = new Random(gamenumber);
			// Fisher-Yates shuffle: each i swaps with a random j in 0..i; a fixed seed gives the
			// same swaps, so the same number gives the same deal.
			for (int i = Tiles - 1; i > 0; i--)
			{
				int j = random.Next(i + 1);
				int face = _faces[i];
				_faces[i] = _faces[j];
				_faces[j] = face;
			}

			_removed = new bool[Tiles];
			_moves.Clear();
			// A new or loaded game starts without autoplay or pause and with a zero clock;
			// ShowBoard's Clock then sets _running.
			_timer.Enabled = false;
			_pause = false;
			_running = false;
			_seconds = 0;
		}

		/// <summary>
		/// A position off the board matches no tile, so the sides of the edge columns count as
		/// empty.
		/// </summary>
		private bool Occupied(int column, int row, int layer)
		{
			for (int i = 0; i < Tiles; i++)
			{
				int[] p = _positions[i];
				if (!_removed[i] && p[0] == column && p[1] == row && p[2] == layer)
				{
					return true;
				}
			}
			return false;
		}

		private bool IsFree(int i)
		{
			int[] p = _positions[i];
			// A tile is free when it is present, nothing lies on its column and row one layer up,
			// and at least one side neighbour in its layer is gone; in a fresh Flat deal (0,3) is
			// free and (5,3) is not.
			return !_removed[i] && !Occupied(p[0], p[1], p[2] + 1)
				&& (!Occupied(p[0] - 1, p[1], p[2]) || !Occupied(p[0] + 1, p[1], p[2]));
		}

		/// <summary>
		/// Gathers free tiles in ascending order, then every same-face pair among them with a &lt;
		/// b.
		/// </summary>
		private ArrayList FreePairs()
		{
			ArrayList free = new ArrayList();
			for (int i = 0; i < Tiles; i++)
			{
				if (IsFree(i))
				{
					free.Add(i);
				}
			}
			ArrayList pairs = new ArrayList();
			for (int a = 0; a < free.Count; a++)
			{
				for (int b = a + 1; b < free.Count; b++)
				{
					if (_faces[(int)free[a]] == _faces[(int)free[b]])
					{
						pairs.Add(new int[] { (int)free[a], (int)free[b] });
					}
				}
			}
			return pairs;
		}

		/// <summary>
		/// Removes two free tiles of one face as a move; false when they aren't such a pair.
		/// </summary>
		private bool Take(int a, int b)
		{
			// Returns false with no state changed when the two numbers are one tile, either tile
			// is blocked or the faces differ.
			if (a == b || !IsFree(a) || !IsFree(b) || _faces[a] != _faces[b])
			{
				return false;
			}
			_removed[a] = true;
			_removed[b] = true;
			_moves.Add(new int[] { a, b });
			return true;
		}

		private void Moved()
		{
			// ShowBoard runs first: its Clock stops the clock on the winning move, so Seconds is
			// frozen and matches in MinTime and in the message.
			ShowBoard();
			int score = _moves.Count * 2;
			if (score > Settings.Highscore)
			{
				Settings.Highscore = score;
			}
			if (score == Tiles)
			{
				Settings.GamesWon++;
				// A MinTime of 0 means no win has been recorded yet.
				if (Settings.MinTime == 0 || Settings.MinTime > Seconds)
				{
					Settings.MinTime = Seconds;
				}
				// This notice overwrites the tiles-left text that ShowBoard just wrote.
				Notice(string.Format(Settings.GetString("messageGameWon"), Seconds));
			}
			else if (FreePairs().Count == 0)
			{
				Notice(Settings.GetString("messageNoMoreMoves"));
			}
		}

		private void ShowBoard()
		{
			// Every refresh drops the selection and the hint, since either may name tiles just
			// removed or put back.
			_selected = -1;
			_hint = null;
			Clock();
			if (_statusbar != null)
			{
				// For example, after 3 moves this shows 144 - 6 = 138.
				_statusbar.Text = string.Format(Settings.GetString("statusTilesLeft"), Tiles - _moves.Count * 2);
			}
			Invalidate();
		}

		private void Notice(string text)
		{
			if (_statusbar != null)
			{
				_statusbar.Text = text;
			}
			else
			{
				MessageBox.Show(text);
			}
		}

		/// <summary>
		/// Adds the time since the last call; the clock goes on while neither paused nor won.
		/// </summary>
		private void Clock()
		{
			if (_running)
			{
				_seconds += (DateTime.Now - _since).TotalSeconds;
			}
			_since = DateTime.Now;
			// The clock stays stopped while paused or once all 144 tiles are gone.
			_running = !_pause && _moves.Count * 2 < Tiles;
		}

		private int Seconds
		{
			get { return (int)(_seconds + (_running ? (DateTime.Now - _since).TotalSeconds : 0)); }
		}

		private Rectangle TileRect(int i)
		{
			int[] p = _positions[i];
			// Leaves Shift pixels for each layer above the base and splits the rest evenly: Flat
			// on 320x180 gives 320/16 = 20 by 180/9 = 20, and Turrets on 252x172 gives (252-12)/12
			// = 20 by (172-12)/8 = 20.
			int width = (Width - Shift * _layers) / _columns;
			int height = (Height - Shift * _layers) / _rows;
			// Lower layers sit further right and down: the top layer at 0, Turrets' base at 12
			// pixels.
			int shift = Shift * (_layers - p[2]);
			return new Rectangle(p[0] * width + shift, p[1] * height + shift, width, height);
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			// While paused the timer keeps running but makes no moves.
			if (_pause)
			{
				return;
			}
			ArrayList pairs = FreePairs();
			if (pairs.Count == 0)
			{
				_timer.Enabled = false;
				return;
			}
			int[] pair = (int[])pairs[0];
			Take(pair[0], pair[1]);
			Moved();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Taps are ignored before the first deal and while paused.
			if (_faces == null || _pause)
			{
				return;
			}
			_hint = null;

			// the topmost tile under the point: the positions go up layer by layer
			int tile = -1;
			for (int i = Tiles - 1; i >= 0 && tile < 0; i--)
			{
				if (!_removed[i] && TileRect(i).Contains(e.X, e.Y))
				{
					tile = i;
				}
			}
			// A tap on an empty spot or a blocked tile leaves the selection as it was.
			if (tile >= 0 && IsFree(tile))
			{
				if (tile == _selected)
				{
					_selected = -1;
				}
				else if (_selected >= 0 && Take(_selected, tile))
				{
					Moved();
					// Moved has already repainted through ShowBoard.
					return;
				}
				else
				{
					_selected = tile;
				}
			}
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			g.Clear(BackColor);
			if (_pause)
			{
				StringFormat format = new StringFormat();
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				g.DrawString(Settings.GetString("textPause"), Font, Brushes.White, ClientRectangle, format);
				return;
			}
			if (_faces == null)
			{
				return;
			}

			// The tileset is one row of 36 faces side by side; face f is the f-th slice.
			int faceWidth = _tilesetImage.Width / Faces;
			using (SolidBrush highlight = new SolidBrush(Color.FromArgb(128, Color.Gold)))
			{
				// Tiles are drawn in tile-number order, lower layers first, so upper tiles paint
				// over the ones below.
				for (int i = 0; i < Tiles; i++)
				{
					if (_removed[i])
					{
						continue;
					}
					Rectangle r = TileRect(i);
					// The Sienna strip, Shift pixels wide to the right of and below the body,
					// forms the tile's edge.
					Rectangle body = new Rectangle(r.X, r.Y, r.Width - Shift, r.Height - Shift);
					g.FillRectangle(Brushes.Sienna, r);
					g.FillRectangle(Brushes.Ivory, body);
					g.DrawRectangle(Pens.Sienna, body);
					g.DrawImage(_tilesetImage, Rectangle.Inflate(body, -2, -2),
						new Rectangle(_faces[i] * faceWidth, 0, faceWidth, _tilesetImage.Height), GraphicsUnit.Pixel);
					// A half-transparent gold wash marks the selected and hinted tiles.
					if (i == _selected || (_hint != null && (i == _hint[0] || i == _hint[1])))
					{
						g.FillRectangle(highlight, body);
					}
				}
			}
		}
	}
}
