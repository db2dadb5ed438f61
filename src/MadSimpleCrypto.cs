namespace Mad
{
	/// <summary>
	/// Holds a value (a reward type or amount) for the time it is used.
	/// </summary>
	public class MadSimpleCrypto<T>
	{
		private T _value;

		public MadSimpleCrypto(T value) {
			_value = value;
		}

		public T Value {
			get { return _value; }
			set { _value = value; }
		}
	}
}
