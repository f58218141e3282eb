using System;
using System.Linq;

public static class CSVReader
{
	/// <summary>
	/// Splits comma separated lines into a grid read as grid[column, row].
	/// </summary>
	public static string[,] SplitCsvGrid (string _csvText)
	{
		string[] _lines = _csvText.Replace ("\r", "").Split (new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		int _width = _lines.Max (l => l.Split (',').Length);

		string[,] _grid = new string[_width, _lines.Length];
		for (int y = 0; y < _lines.Length; y++) {
			string[] _cells = _lines [y].Split (',');
			for (int x = 0; x < _cells.Length; x++) {
				_grid [x, y] = _cells [x].Trim ();
			}
		}
		return _grid;
	}
}
