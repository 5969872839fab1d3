namespace Selnevel.Intelligent
{
    public partial class MainPage
    {
        /// <summary>
        /// State Pattern State.
        /// </summary>
        internal abstract class AbstractMainPageState
        {
            /// <summary>
            /// The page whose controls the state drives.
            /// </summary>
            protected MainPage mainPage;

            /// <summary>
            /// I am initialize of state.
            /// </summary>
            /// <param name="mainPage">
            /// State keyper.
            /// </param>
            internal AbstractMainPageState(MainPage mainPage)
            {
                this.mainPage = mainPage;
            }
        }
    }
}
