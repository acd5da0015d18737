// The app's resource ids as Xamarin.Android keeps them: one nested class per resource type of
// Resources/, with aapt's values. The two dialog styles keep the ids that the code writes as numbers.

namespace RalneLin.AndroidAgent
{
	public partial class Resource
	{
		public partial class Drawable
		{
			// aapt resource value: 0x7F020000
			public const int android_tv_banner = 2130837504;

			// aapt resource value: 0x7F020001
			public const int icon = 2130837505;
		}

		public partial class Id
		{
			// aapt resource value: 0x7F050000
			public const int agentLink = 2131034112;

			// aapt resource value: 0x7F050001
			public const int buttonDebug = 2131034113;

			// aapt resource value: 0x7F050002
			public const int clearDisplayButton = 2131034114;

			// aapt resource value: 0x7F050003
			public const int displayInstitutionName = 2131034115;

			// aapt resource value: 0x7F050004
			public const int displayName = 2131034116;

			// aapt resource value: 0x7F050005
			public const int manageAgentButton = 2131034117;

			// aapt resource value: 0x7F050006
			public const int manage_container = 2131034118;

			// aapt resource value: 0x7F050007
			public const int messageText = 2131034119;

			// aapt resource value: 0x7F050008
			public const int pinText = 2131034120;

			// aapt resource value: 0x7F050009
			public const int qrCode = 2131034121;
		}

		public partial class Layout
		{
			// aapt resource value: 0x7F030000
			public const int configure_fragment = 2130903040;

			// aapt resource value: 0x7F030001
			public const int Main = 2130903041;

			// aapt resource value: 0x7F030002
			public const int manage_fragment = 2130903042;
		}

		public partial class String
		{
			// aapt resource value: 0x7F070000
			public const int agent_link = 2131165184;

			// aapt resource value: 0x7F070001
			public const int cannot_connect_server = 2131165185;

			// aapt resource value: 0x7F070002
			public const int clear_data = 2131165186;

			// aapt resource value: 0x7F070003
			public const int invalid_configuration_code = 2131165187;

			// aapt resource value: 0x7F070004
			public const int send_logs = 2131165188;
		}

		public partial class Style
		{
			// aapt resource value: 0x7F09018F
			public const int AppTheme = 2131296655;

			// aapt resource value: 0x7F090190
			public const int ClearDataDialogTheme = 2131296656;

			// aapt resource value: 0x7F090191
			public const int ConfirmDialogTheme = 2131296657;

			// aapt resource value: 0x7F090192
			public const int RalneLinTheme = 2131296658;
		}

		public partial class Xml
		{
			// aapt resource value: 0x7F0B0000
			public const int file_paths = 2131427328;
		}
	}
}
