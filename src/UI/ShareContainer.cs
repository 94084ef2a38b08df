/*
 * Hosts the share actions. It exposes the VK API object read from WebServicesHolder as its list of
 * wall posters. The VK click handler posts the control's Tag text, asking for login first when
 * needed.
 */
using Kindler.Web;
using Kindler.Web.VK;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Kindler.UI
{
    // control-container
    public partial class ShareContainer : UserControl
    {
        #region fields
        private readonly VK_API _vkAPI;
        private readonly List<iWallPoster> _iWallPosterList;
        #region .....ctor
        public ShareContainer()
        {
            _vkAPI = WebServicesHolder._vkAPI;
            _iWallPosterList = new List<iWallPoster> {_vkAPI};

            InitializeComponent();
        }
        #endregion
        public List<iWallPoster> iWallPosterList { get { return _iWallPosterList; } }
        #endregion
        // vk post button click 
        private async void VK_PostOnMyWall_Click(object sender, RoutedEventArgs e)
        {
            // When not yet authorized, the modal AuthWindow runs first, and the post is sent only
            // if authorization succeeded once it closes. A dismissed dialog posts nothing.
            if (!_vkAPI.IsAuthorized)
            {
                AuthWindow authWindow = new AuthWindow(AuthWindow.TargetWebService.vk, _vkAPI);
                authWindow.ShowDialog();

                if (_vkAPI.IsAuthorized)
                {
                    await _vkAPI.WhenPosted(this.Tag as string);
                }
            }
            else
                await _vkAPI.WhenPosted(this.Tag as string);
        }
    }
}
