/*
 * Tests MahjonggCore through Board, a subclass that taps and paints like a player on the Flat
 * layout. Board tracks the free tiles itself instead of reading the core's state. It learns that a
 * pair went from a change in the status bar, and that a tile is marked from the centre pixel of a
 * fresh paint. The fixture's deal numbers are fixed seeds whose deals behave as their comment
 * says.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace SmartMahjongg.Tests
{
	/// <summary>
	/// The Flat layout (16x9, one layer) on 320x180 pixels: each tile is 20x20, a row's ends are free.
	/// Taps and paints reach the board as a player's would.
	/// </summary>
	class Board : MahjonggCore
	{
		public StatusBar Bar = new StatusBar();
		/// <summary>
		/// For each row, the leftmost and rightmost columns still present; in Flat only a row's
		/// ends can be free, and taking only ends keeps each row unbroken.
		/// </summary>
		int[] _left = new int[9], _right = new int[9];

		public Board(int gamenumber) : base(new Size(320, 180))
		{
			Statusbar = Bar;
			// Set before New, because the base constructor took its layout from Settings.
			Layout = "1";
			New(gamenumber);
			for (int row = 0; row < 9; row++)
				_right[row] = 15;
		}

		public void Tap(int[] tile)
		{
			// Taps the tile's centre; for example, (5,3) is tapped at (110,70).
			TapAt(tile[0] * 20 + 10, tile[1] * 20 + 10);
		}

		public void TapAt(int x, int y)
		{
			OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
		}

		public Color Pixel(int[] tile)
		{
			using (Bitmap bitmap = new Bitmap(Width, Height))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				// Calls OnPaint directly onto a bitmap instead of waiting for a repaint.
				OnPaint(new PaintEventArgs(g, ClientRectangle));
				return bitmap.GetPixel(tile[0] * 20 + 10, tile[1] * 20 + 10);
			}
		}

		public bool Marked(int[] tile)
		{
			Color c = Pixel(tile);
			// Relies on a face's centre pixel being white until the gold highlight covers it, and
			// on the background showing where a tile is gone or the game is paused.
			return c.ToArgb() != Color.White.ToArgb() && c.ToArgb() != BackColor.ToArgb();
		}

		public List<int[]> FreeTiles()
		{
			List<int[]> free = new List<int[]>();
			for (int row = 0; row < 9; row++)
			{
				// When left > right the row is empty; when left == right one tile is left and
				// listed once.
				if (_left[row] <= _right[row])
					free.Add(new int[] { _left[row], row });
				if (_left[row] < _right[row])
					free.Add(new int[] { _right[row], row });
			}
			return free;
		}

		/// <summary>Taps two tiles; true when they went, else it clears the selection again.</summary>
		public bool TryPair(int[] a, int[] b)
		{
			string before = Bar.Text;
			Tap(a);
			Tap(b);
			// On a tap, only Moved rewrites the status text, so a change means the pair was
			// removed.
			if (Bar.Text != before)
			{
				foreach (int[] t in new int[][] { a, b })
				{
					// Each removed tile sat at one end of its row, so that edge moves inward by
					// one.
					if (t[0] == _left[t[1]]) _left[t[1]]++; else _right[t[1]]--;
				}
				return true;
			}
			// After a failed pair b is left selected when it was free, so tapping it again clears
			// the selection.
			Tap(b);
			return false;
		}

		/// <summary>The pairs of free tiles that match, each found by removing it and undoing.</summary>
		public List<int[][]> FreeMatches()
		{
			List<int[][]> matches = new List<int[][]>();
			List<int[]> free = FreeTiles();
			for (int a = 0; a < free.Count; a++)
				for (int b = a + 1; b < free.Count; b++)
				{
					// The edges are copied before each try, because Undo puts the tiles back but
					// not this bookkeeping.
					int[] left = (int[])_left.Clone(), right = (int[])_right.Clone();
					if (TryPair(free[a], free[b]))
					{
						matches.Add(new int[][] { free[a], free[b] });
						// Each match found this way also adds one to Settings.UsedUndos.
						Undo();
						_left = left;
						_right = right;
					}
				}
			return matches;
		}

		/// <summary>Removes pairs of free tiles while there are any; returns the tiles left.</summary>
		public int PlayOut()
		{
			int left = 144;
			for (bool moved = true; moved; )
			{
				moved = false;
				List<int[]> free = FreeTiles();
				// Greedy: takes the first pair that goes, then scans again from a fresh list of
				// free tiles.
				for (int a = 0; a < free.Count && !moved; a++)
					for (int b = a + 1; b < free.Count && !moved; b++)
						moved = TryPair(free[a], free[b]);
				if (moved)
					left -= 2;
			}
			return left;
		}
	}

	[TestFixture]
	public class MahjonggCoreTests
	{
		const int Won = 2008, Stuck = 9, Covered = 3;	// deals that PlayOut wins, that soon have no free pair, and whose covered tile matches a free one

		static string Text(string key, object value)
		{
			return string.Format(Settings.GetString(key), value);
		}

		[Test]
		public void TheSameNumberGivesTheSameDeal()
		{
			Board board = new Board(7);
			string first = Describe(board.FreeMatches());
			board.New(7);
			Assert.AreEqual(first, Describe(board.FreeMatches()));
			board.New(8);
			// A different number changes the shuffle, so the first free matches differ.
			Assert.AreNotEqual(first, Describe(board.FreeMatches()));
		}

		static string Describe(params int[][][] matches)
		{
			string s = "";
			foreach (int[][] m in matches)
				s += string.Format("{0},{1}-{2},{3} ", m[0][0], m[0][1], m[1][0], m[1][1]);
			return s;
		}

		static string Describe(List<int[][]> matches)
		{
			return Describe(matches.ToArray());
		}

		[Test]
		public void EachLayoutDealsAndPlays()
		{
			foreach (string layout in new string[] { "0", "1", "2" })
			{
				Board board = new Board(3);
				board.Layout = layout;
				// The board stays 320x180 for every layout; the Pixel call paints the deal once
				// through TileRect.
				board.New(3);
				board.Pixel(new int[] { 0, 0 });
				board.CountMoves();
				// CountMoves replaces the tiles-left text with a moves or no-moves notice.
				Assert.AreNotEqual(Text("statusTilesLeft", 144), board.Bar.Text);
			}
		}

		[Test]
		public void OnlyFreeTilesCanBeChosen()
		{
			Board board = new Board(1);
			// (5,3) has neighbours on both sides, while (0,3) has none to its left.
			int[] blocked = { 5, 3 }, free = { 0, 3 };
			board.Tap(blocked);
			Assert.IsFalse(board.Marked(blocked));
			board.Tap(free);
			Assert.IsTrue(board.Marked(free));
			board.Tap(free);
			// Tapping the selected tile again clears the selection.
			Assert.IsFalse(board.Marked(free));
		}

		[Test]
		public void ACoveredTileCannotBeChosen()
		{
			// Turrets on 252x172 pixels: tiles of 20, each layer 4 up and left of the one below
			Board board = new Board(Covered);
			board.Size = new Size(252, 172);
			board.Layout = "2";
			board.New(Covered);
			string text = board.Bar.Text;
			List<Point> free = new List<Point>();
			// Base tiles lie 12 pixels right and down: rows 2-5 at columns 0 and 11 are the base's
			// free ends, centred at x 22 or 242 and y row*20+22.
			for (int row = 2; row < 6; row++)
				free.AddRange(new Point[] { new Point(22, row * 20 + 22), new Point(242, row * 20 + 22) });
			// The top tower tiles on layer 3 are not shifted, and each has one side open.
			foreach (int column in new int[] { 0, 1, 10, 11 })
				foreach (int row in new int[] { 0, 1, 6, 7 })
					free.Add(new Point(column * 20 + 10, row * 20 + 10));
			foreach (Point p in free)
			{
				board.TapAt(30, 50);	// the base tile under the top left tower shows only there
				board.TapAt(p.X, p.Y);
				// Had the covered tile been chosen, tapping a free tile that matches it would take
				// the pair and change the status.
				Assert.AreEqual(text, board.Bar.Text);
				// Clears p's selection for the next round.
				board.TapAt(p.X, p.Y);
			}
		}

		[Test]
		public void AMatchingPairIsRemovedAndAnotherIsNot()
		{
			Board board = new Board(1);
			List<int[][]> matches = board.FreeMatches();
			int[][] match = matches[0];
			string pairs = Describe(matches);
			// A free tile other than match[0] that forms no match with it, comparing Flat tile
			// numbers column + row*16.
			int[] other = board.FreeTiles().Find(t => t[0] + t[1] * 16 != match[0][0] + match[0][1] * 16
				&& !pairs.Contains(Describe(new int[][] { match[0], t })) && !pairs.Contains(Describe(new int[][] { t, match[0] })));
			board.Tap(match[0]);
			board.Tap(other);
			Assert.AreEqual(Text("statusTilesLeft", 144), board.Bar.Text);
			// A non-matching second tile takes over the selection, and nothing is removed.
			Assert.IsTrue(board.Marked(other));
			board.Tap(other);
			board.TryPair(match[0], match[1]);
			Assert.AreEqual(Text("statusTilesLeft", 142), board.Bar.Text);
			// The removed tile's centre shows the background.
			Assert.AreEqual(board.BackColor.ToArgb(), board.Pixel(match[1]).ToArgb());
		}

		[Test]
		public void TheLastPairWins()
		{
			// Preset so the win visibly lowers MinTime and raises Highscore to 144 tiles.
			Settings.MinTime = 1000;
			Settings.Highscore = 10;
			int won = Settings.GamesWon;
			Board board = new Board(Won);
			Assert.AreEqual(0, board.PlayOut());
			Assert.AreEqual(won + 1, Settings.GamesWon);
			Assert.Less(Settings.MinTime, 1000);
			Assert.AreEqual(144, Settings.Highscore);
			// The clock has stopped at the win, so the message's seconds equal the stored MinTime.
			Assert.AreEqual(Text("messageGameWon", Settings.MinTime), board.Bar.Text);
		}

		[Test]
		public void NoFreePairGivesTheNoMoreMovesNotice()
		{
			Board board = new Board(Stuck);
			Assert.Greater(board.PlayOut(), 0);
			// The last removal's Moved found no free pair and wrote this notice.
			Assert.AreEqual(Settings.GetString("messageNoMoreMoves"), board.Bar.Text);
		}

		[Test]
		public void ASavedGameLoadsBackWhole()
		{
			string path = Path.GetTempFileName();
			Board board = new Board(1);
			int[][] match = board.FreeMatches()[0];
			board.TryPair(match[0], match[1]);
			board.SaveToFile(path);
			board.SaveToFile(Path.GetTempPath());	// a file that can't be opened is logged, not thrown

			// Starts on another deal, which the load replaces.
			Board loaded = new Board(2);
			Assert.AreEqual(1, loaded.LoadFromFile(path));
			Assert.AreEqual(board.Bar.Text, loaded.Bar.Text);
			foreach (int[] tile in board.FreeTiles())
				Assert.AreEqual(board.Pixel(tile), loaded.Pixel(tile));
			Assert.AreEqual(loaded.BackColor.ToArgb(), loaded.Pixel(match[0]).ToArgb());
			loaded.Undo();
			// The replayed move sits on the undo stack, so Undo brings all 144 back.
			Assert.AreEqual(Text("statusTilesLeft", 144), loaded.Bar.Text);
			File.Delete(path);
		}

		[Test]
		public void AMissingOrBrokenFileGivesMinusOne()
		{
			string path = Path.GetTempFileName();
			Board board = new Board(1);
			// A missing file, a first line that isn't a number and an impossible move each give
			// -1.
			Assert.AreEqual(-1, board.LoadFromFile(path + ".missing"));
			File.WriteAllText(path, "garbage\n");
			Assert.AreEqual(-1, board.LoadFromFile(path));
			// Game 5, Flat, 0 seconds, move 0 1: tile 1 at (1,0) has neighbours on both sides, so
			// Take refuses it.
			File.WriteAllText(path, "5\n1\n0\n0 1\n");
			Assert.AreEqual(-1, board.LoadFromFile(path));
			File.Delete(path);
		}

		[Test]
		public void UndoPutsThePairBack()
		{
			Board board = new Board(1);
			int[][] match = board.FreeMatches()[0];
			int undos = Settings.UsedUndos;
			board.TryPair(match[0], match[1]);
			board.Undo();
			Assert.AreEqual(Text("statusTilesLeft", 144), board.Bar.Text);
			Assert.AreEqual(Color.White.ToArgb(), board.Pixel(match[0]).ToArgb());
			Assert.AreEqual(undos + 1, Settings.UsedUndos);
			// With no move left, Undo changes nothing, not even the count.
			board.Undo();
			Assert.AreEqual(undos + 1, Settings.UsedUndos);
		}

		[Test]
		public void APauseHidesTheBoardAndStopsClicksAndClock()
		{
			string path = Path.GetTempFileName();
			Board board = new Board(1);
			int[][] match = board.FreeMatches()[0];
			board.Pause();
			// While paused only the pause text is painted, so the tile centre shows the
			// background.
			Assert.AreEqual(board.BackColor.ToArgb(), board.Pixel(match[0]).ToArgb());
			Assert.IsFalse(board.TryPair(match[0], match[1]));
			board.SaveToFile(path);
			string seconds = File.ReadAllLines(path)[2];
			Thread.Sleep(1100);
			board.SaveToFile(path);
			// The clock stood still across the 1.1-second sleep.
			Assert.AreEqual(seconds, File.ReadAllLines(path)[2]);
			board.Pause();
			Assert.IsTrue(board.TryPair(match[0], match[1]));
			File.Delete(path);
		}

		[Test]
		public void AutoplayRemovesPairsUntilItStopsOrIsAborted()
		{
			Board board = new Board(Stuck);
			board.Autoplay();
			// Pumps messages so the WinForms timer ticks; with a tick every 500 ms, the first pair
			// goes well within 3 seconds.
			Assert.IsTrue(Pump(() => board.Bar.Text != Text("statusTilesLeft", 144), 3));
			board.AutoplayAbort(false);
			string text = board.Bar.Text;
			Assert.IsFalse(board.IsAutoplay);
			// 1.2 seconds spans two tick intervals, with no change.
			Pump(() => false, 1.2);
			Assert.AreEqual(text, board.Bar.Text);

			board.Autoplay();
			// A tick turns the timer off once no free pair remains.
			Assert.IsTrue(Pump(() => !board.IsAutoplay, 60));
			Assert.AreEqual(Settings.GetString("messageNoMoreMoves"), board.Bar.Text);
		}

		static bool Pump(Func<bool> done, double seconds)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			// DoEvents lets the timer's ticks run on this thread.
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			// Checked once more after the deadline.
			return done();
		}

		[Test]
		public void CountMovesReportsTheFreePairs()
		{
			Board board = new Board(1);
			// On Flat, Board's free tiles are exactly the core's, so the pair counts agree.
			int count = board.FreeMatches().Count;
			board.CountMoves();
			Assert.AreEqual(Text("messageMoves", count), board.Bar.Text);
		}

		[Test]
		public void AHintMarksAFreePair()
		{
			Board board = new Board(1);
			int hints = Settings.UsedHints;
			board.ShowHint();
			List<int[]> marked = new List<int[]>();
			// Nothing was tapped, so only the two hinted tiles carry the highlight.
			for (int row = 0; row < 9; row++)
				for (int column = 0; column < 16; column++)
					if (board.Marked(new int[] { column, row }))
						marked.Add(new int[] { column, row });
			Assert.AreEqual(2, marked.Count);
			Assert.AreEqual(hints + 1, Settings.UsedHints);
			// The hinted pair is a legal move.
			Assert.IsTrue(board.TryPair(marked[0], marked[1]));
		}
	}
}
