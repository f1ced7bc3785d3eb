using System;
using System.Linq;
using System.Windows;

namespace Lanrora.BaseClassLibrary
{
    /// <summary>
    /// Defines the index position for all the host index WPF control
    /// helps to control sequence of overlapping of the controls
    /// </summary>
    public enum Grids
    {
        WebUi,
        WebModules,
        Login,
        CustomPortal
    }

    /// <summary>
    /// Views to display on host index grid
    /// </summary>
    public enum View
    {
        None,
        Loading,
        Web,
        Error,
        SignInToAccess,
        AddAccount,
        Login,
        CustomPortal
    }

    /// <summary>
    /// Visibility state of the resource launcher window
    /// </summary>
    public enum WindowVisibilityState
    {
        Hidden,
        Visible
    }

    /// <summary>
    /// Interface for IHostIndex control which shows files for each frame on host index
    /// Each frame is derived from the <see cref="Grid"/>
    /// </summary>
    public interface IHostIndexControls
    {
        /// <summary>
        /// Brings the selected grid to front
        /// </summary>
        /// <param name="grid">Grid to bring to front</param>
        void BringGridToFront(Grids grid);

        /// <summary>
        /// Initializes the view properties for all the views.
        /// Helper method used to interact with other UI classes
        /// </summary>
        /// <param name="element">The element to load</param>
        /// <param name="webBrowserViewVisibility">The visibilty of webbrowser view</param>
        /// <param name="isZeroSizeWindow">Default value is false</param>
        void InitialiseViewProperties(UIElement element, Visibility webBrowserViewVisibility = Visibility.Visible, bool isZeroSizeWindow = false);

        /// <summary>
        /// Adds element to the grid
        /// Always call <see cref="InitialiseViewProperties(UIElement, Visibility, bool)"/> first time
        /// before calling this function to make the element opaque onto the screen on the fixed grid
        /// </summary>
        /// <param name="elem">Element to add to gird</param>
        /// <param name="grid">The position of the gird</param>
        void AddElementToGrid(UIElement elem, Grids grid = Grids.WebUi);

        /// <summary>
        /// Set up the top control bar for navigating remote UI + breadcrumb
        /// </summary>
        void UpdateStoreNameAndUrl(string refUri);

        /// <summary>
        /// Sets the current visibility state of resource launcher window
        /// </summary>
        WindowVisibilityState WindowVisibilityState { get; set; }

        /// <summary>
        /// Preserves the view before adding an account when the user is on web grid or error grid
        /// </summary>
        void PreserveViewBeforeAddAccount();

        /// <summary>
        /// Handle CloseWindow() call and related callback Action on add account case
        /// </summary>
        void HandleCloseOnAddAccount();

        /// <summary>
        /// Restores the window to appropriate view based on OnScreenProperty
        /// </summary>
        /// <param name="OnScreenProperty">Property tells if window has to restored to OnScreen appropriate state else caller it already to restore on screen appropriate state</param>
        void RestoreWindowToAppropriateState(bool OnScreenProperty);
       
        /// <summary>
        /// Updates the custom portal URL
        /// </summary>
        /// <param name="url">Url to be updated</param>
        void UpdateCustomPortalUrl(string url);

        /// <summary>
        /// Stores the current host index view
        /// </summary>
        View CurrentView { get; set; }

        /// <summary>
        /// Starts try offline banner timer
        /// </summary>
        void StartTryOfflineBannerTimer();

        bool ShowInTaskbar { get; set; }

        /// <summary>
        /// Removes an element from the grid.
        /// </summary>
        /// <param name="grid">The grid to remove the element from.</param>
        void RemoveElementFromGrid(Grids grid = Grids.WebUi);
    }
    
    public enum LoginPageAction
    {
        Cancelled,
        TryOfflineClicked,
        Succeeded
    }
}
