/*
 * Carries the inputs and outcome of one validation pass. The column description, data styles and
 * hint are fixed at construction; the crosstab flag, validity, problem and solution messages and a
 * series configuration path can be set later. Validity starts true and the three strings start
 * empty rather than null; the shorter constructor sets the hint to zero.
 */
namespace DravoTec.NetIEClient.Internal
{
	public class ValidationInfo
	{
		/// <summary>
		/// Starts true, so a fresh instance reports valid until it is set otherwise.
		/// </summary>
		bool isStillValid = true;
		bool tryCrosstab;
		string seriesConfigPath;
		string errorMessageProblem;
		string errorMessageSolution;
		DravoTec.NetIEClient.RandomDataStyles randomDataStyles;
		ValidationColumnInfo validationColumnInfo;
		long hint;

		public ValidationInfo(ValidationColumnInfo validationColumnInfo, RandomDataStyles randomDataStyles, bool tryCrosstab, long hint)
		{
			this.hint = hint;
			this.tryCrosstab = tryCrosstab;
			seriesConfigPath = errorMessageProblem = errorMessageSolution = string.Empty;
			this.randomDataStyles = randomDataStyles;
			this.validationColumnInfo = validationColumnInfo;
		}

		public ValidationInfo(ValidationColumnInfo validationColumnInfo, RandomDataStyles randomDataStyles, bool tryCrosstab) : this(validationColumnInfo, randomDataStyles, tryCrosstab, 0)
		{
		}

		public ValidationColumnInfo Columns
		{
			get
			{
				return validationColumnInfo;
			}
		}

		public DravoTec.NetIEClient.RandomDataStyles Styles
		{
			get
			{
				return randomDataStyles;
			}
		}

		public bool IsStillValid
		{
			get
			{
				return isStillValid;
			}
			set
			{
				isStillValid = value;
			}
		}

		public bool TryCrosstab
		{
			get
			{
				return tryCrosstab;
			}
			set
			{
				tryCrosstab = value;
			}
		}

		public string ErrorMessageProblem
		{
			get
			{
				return errorMessageProblem;
			}
			set
			{
				errorMessageProblem = value;
			}
		}

		public string ErrorMessageSolution
		{
			get
			{
				return errorMessageSolution;
			}
			set
			{
				errorMessageSolution = value;
			}
		}

		public string SeriesConfigPath
		{
			get
			{
				return seriesConfigPath;
			}
			set
			{
				seriesConfigPath = value;
			}
		}

		public long Hint
		{
			get
			{
				return hint;
			}
		}
	}
}
