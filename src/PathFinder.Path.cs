internal partial class PathFinder
{
	/// <summary>
	/// The open set of a search: a binary heap of points ordered by DistanceToTarget.
	/// </summary>
	private class Path
	{
		private PathPoint[] _points = new PathPoint[1024];
		private int _count;

		public bool IsPathEmpty
		{
			get { return _count == 0; }
		}

		public void ClearPath()
		{
			for (var i = 0; i < _count; i++)
			{
				_points[i].Index = -1;
				_points[i] = null;
			}
			_count = 0;
		}

		public void AddPoint(PathPoint point)
		{
			if (_count == _points.Length)
			{
				System.Array.Resize(ref _points, _count << 1);
			}
			_points[_count] = point;
			point.Index = _count;
			SortBack(_count++);
		}

		/// <summary>
		/// Takes the point nearest to the target out of the set.
		/// </summary>
		public PathPoint Dequeue()
		{
			var point = _points[0];
			_points[0] = _points[--_count];
			_points[0].Index = 0;
			_points[_count] = null;
			if (_count > 0)
			{
				SortForward(0);
			}
			point.Index = -1;
			return point;
		}

		/// <summary>
		/// Moves a point of the set to its place after its DistanceToTarget changed.
		/// </summary>
		public void ChangeDistance(PathPoint point, float distance)
		{
			var old = point.DistanceToTarget;
			point.DistanceToTarget = distance;
			if (distance < old)
			{
				SortBack(point.Index);
			}
			else
			{
				SortForward(point.Index);
			}
		}

		private void SortBack(int index)
		{
			var point = _points[index];
			while (index > 0)
			{
				var parent = (index - 1) >> 1;
				if (point.DistanceToTarget >= _points[parent].DistanceToTarget)
				{
					break;
				}
				Put(_points[parent], index);
				index = parent;
			}
			Put(point, index);
		}

		private void SortForward(int index)
		{
			var point = _points[index];
			while (true)
			{
				var child = (index << 1) + 1;
				if (child >= _count)
				{
					break;
				}
				if (child + 1 < _count && _points[child + 1].DistanceToTarget < _points[child].DistanceToTarget)
				{
					child++;
				}
				if (_points[child].DistanceToTarget >= point.DistanceToTarget)
				{
					break;
				}
				Put(_points[child], index);
				index = child;
			}
			Put(point, index);
		}

		private void Put(PathPoint point, int index)
		{
			_points[index] = point;
			point.Index = index;
		}
	}
}
