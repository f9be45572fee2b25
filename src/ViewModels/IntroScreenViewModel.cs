/*
 * Supplies the intro carousel data: five slides, each pairing a title with an image file name,
 * created once in the constructor and held in an observable collection so a bound view is told of
 * each added or removed item.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Solsavex.Models;

namespace Solsavex.ViewModels
{
    public class IntroScreenViewModel : ObservableObject
    {
        public ObservableCollection<IntroScreenModel> IntroScreens { get; set; }
            = new ObservableCollection<IntroScreenModel>();

        public IntroScreenViewModel()
        {

            // Slides show in the order they are added, not by image number: slide5 comes second
            // and slide2 third.
            IntroScreens.Add(new IntroScreenModel
            {
                IntroTitle = "Thousands of stories",
                IntroImage = "slide1.jpg"
            });

            IntroScreens.Add(new IntroScreenModel
            {
                IntroTitle = "Endless Adventures",
                IntroImage = "slide5.jpg"
            });

            IntroScreens.Add(new IntroScreenModel
            {
                IntroTitle = "Discover your favourites",
                IntroImage = "slide2.jpg"
            });

            IntroScreens.Add(new IntroScreenModel
            {
                IntroTitle = "Activate your fantasies",
                IntroImage = "slide6.jpg"
            });

            IntroScreens.Add(new IntroScreenModel
            {
                IntroTitle = "Bring your passion to life",
                IntroImage = "slide3.jpg"
            });
        }
    }
}
