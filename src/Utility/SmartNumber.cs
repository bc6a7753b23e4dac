/*
 * Holds a number boxed as either an int or a float, with a tag, and does arithmetic on it in
 * place. Each public operation dispatches first on the stored kind, then on the operand's kind; an
 * int that meets a float operand becomes a float. Operands of any other type, including null,
 * leave the value unchanged. A default SmartNumber has no kind, so every operation does nothing
 * and both getters return 0.
 */
namespace PriraVio.Utility
{
	public struct SmartNumber
	{
		private object current;
		private NumberType type;
		public bool div;
		private SmartNumber(object value, NumberType type)
		{
			current = value;
			this.type = type;
			div = false;
		}

		public static SmartNumber Get()
		{
			// Starts at int 0, unlike a default SmartNumber, whose kind is None.
			return new SmartNumber(0, NumberType.Int);
		}
		public static SmartNumber Get(object value)
		{
			// The kind comes from the exact runtime type, so a boxed double or long gets None and
			// later arithmetic ignores it.
			return new SmartNumber(value, GetType(value));
		}
		public static SmartNumber Get(float value)
		{
			return new SmartNumber(value, NumberType.Float);
		}
		public static SmartNumber Get(int value)
		{
			return new SmartNumber(value, NumberType.Int);
		}

		public float GetFloat()
		{
			switch (type)
			{
				case NumberType.Int:
					return (int)current;
				case NumberType.Float:
					return (float)current;
			}
			return 0;
		}
		/// <summary>
		/// Truncates a float toward zero but returns the result as a float; for example, 2.7f gives
		/// 2.
		/// </summary>
		public float GetInt()
		{
			switch (type)
			{
				case NumberType.Int:
					return (int)current;
				case NumberType.Float:
					return (int)(float)current;
			}
			return 0;
		}

		public void ConvertToFloat()
		{
			if (type == NumberType.Float)
				return;
			type = NumberType.Float;
			current = (float)((int)current);
		}
		public void ConvertToInt()
		{
			if (type == NumberType.Int)
				return;
			type = NumberType.Int;
			// Truncates toward zero; for example, -2.7f becomes -2.
			current = (int)((float)current);
		}

		public void Add(object value)
		{
			switch(type)
			{
				case NumberType.Int:
					AddAsInt(value);
					break;
				case NumberType.Float:
					AddAsFloat(value);
					break;
			}
		}
		public void Multiply(object value)
		{
			switch (type)
			{
				case NumberType.Int:
					MultiplyAsInt(value);
					break;
				case NumberType.Float:
					MultiplyAsFloat(value);
					break;
			}
		}
		public void Divide(object value)
		{
			switch (type)
			{
				case NumberType.Int:
					DivideAsInt(value);
					break;
				case NumberType.Float:
					DivideAsFloat(value);
					break;
			}
		}
		public void Modulus(object value)
		{
			switch (type)
			{
				case NumberType.Int:
					ModulusAsInt(value);
					break;
				case NumberType.Float:
					ModulusAsFloat(value);
					break;
			}
		}
		/// <summary>
		/// Passes the other number's boxed value, so that value's own kind, found by GetType,
		/// decides between int and float arithmetic.
		/// </summary>
		public void Add(SmartNumber value)
		{
			Add(value.current);
		}
		public void Multiply(SmartNumber value)
		{
			Multiply(value.current);
		}
		public void Divide(SmartNumber value)
		{
			Divide(value.current);
		}
		public void Modulus(SmartNumber value)
		{
			Modulus(value.current);
		}
		public override string ToString()
		{
			return current.ToString() + " " + type.ToString();
		}

		private static NumberType GetType(object value)
		{
			// None matches no case in the AsInt and AsFloat switches, so current stays untouched.
			if (value == null)
				return NumberType.None;
			if (value.GetType() == typeof(int))
				return NumberType.Int;
			if (value.GetType() == typeof(float))
				return NumberType.Float;
			return NumberType.None;
		}
		private void AddAsInt(object value)
		{
			switch (GetType(value))
			{
				case NumberType.Int:
					current = (int)current + (int)value;
					break;
				case NumberType.Float:
					// An int plus a float yields a float, so the tag is switched to match the new
					// boxed value. The Multiply, Divide and Modulus cases do the same.
					current = (int)current + (float)value;
					type = NumberType.Float;
					break;
			}
		}
		private void AddAsFloat(object value)
		{
			switch (GetType(value))
			{
				case NumberType.Int:
					current = (float)current + (int)value;
					break;
				case NumberType.Float:
					current = (float)current + (float)value;
					break;
			}
		}
		private void MultiplyAsInt(object value)
		{
			switch (GetType(value))
			{
				case NumberType.Int:
					current = (int)current * (int)value;
					break;
				case NumberType.Float:
					current = (int)current * (float)value;
					type = NumberType.Float;
					break;
			}
		}
		private void MultiplyAsFloat(object value)
		{
			switch (GetType(value))
			{
				case NumberType.Int:
					current = (float)current * (int)value;
					break;
				case NumberType.Float:
					current = (float)current * (float)value;
					break;
			}
		}
		private void DivideAsInt(object value)
		{
			switch (GetType(value))
			{
				case NumberType.Int:
					// Integer division truncates, so 7 / 2 gives 3, and an int divisor of 0 throws
					// DivideByZeroException. A float divisor instead gives 3.5 and switches the
					// kind to float.
					current = (int)current / (int)value;
					break;
				case NumberType.Float:
					current = (int)current / (float)value;
					type = NumberType.Float;
					break;
			}
		}
		private void DivideAsFloat(object value)
		{
			switch (GetType(value))
			{
				case NumberType.Int:
					current = (float)current / (int)value;
					break;
				case NumberType.Float:
					// Float division by zero gives infinity rather than throwing.
					current = (float)current / (float)value;
					break;
			}
		}
		private void ModulusAsInt(object value)
		{
			switch (GetType(value))
			{
				case NumberType.Int:
					// An int operand of 0 throws DivideByZeroException here, while the float cases
					// yield NaN.
					current = (int)current % (int)value;
					break;
				case NumberType.Float:
					current = (int)current % (float)value;
					type = NumberType.Float;
					break;
			}
		}
		private void ModulusAsFloat(object value)
		{
			switch (GetType(value))
			{
				case NumberType.Int:
					current = (float)current % (int)value;
					break;
				case NumberType.Float:
					current = (float)current % (float)value;
					break;
			}
		}

		private enum NumberType : int
		{
			None = 0,
			Int,
			Float
		}
	}
}
