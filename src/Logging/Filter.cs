/*
 * Base class for event filters: Accepts returns Matches, inverted when IsInclusive is false, so
 * the default Matches (true) rejects every event when exclusive.
 */
namespace qualelia.Logging
{
	public abstract class Filter
	{
		protected bool isInclusive = true;
		protected Filter() { }
		public virtual bool IsInclusive { set { isInclusive = value; } get { return isInclusive; } }
		public virtual bool Accepts(Event _event) {
			if(isInclusive)
				return Matches(_event);
			else
				return !Matches(_event);
		}
		protected virtual bool Matches(Event _event) { return true; }
	}
}
