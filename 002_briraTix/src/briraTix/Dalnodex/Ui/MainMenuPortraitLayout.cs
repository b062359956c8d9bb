/*
 * Portrait layout with no members of its own; LayoutChooser tells it apart only by type.
 */
namespace briraTix.Dalnodex.Ui {
    public class MainMenuPortraitLayout : MainMenuLayoutBase {
    }
}
