namespace NorneLin
{
    public partial class App : Application
    {
        public App()
        {
            // Load merged colour and style resources before AppShell is created, so its styles
            // resolve.
            InitializeComponent();
            // Set the main page of the application to be AppShell
            MainPage = new AppShell();
        }
    }
}
