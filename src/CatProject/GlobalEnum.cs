/*
 * Declares three interfaces, for model, view and controller objects, each with the same Start,
 * Update and End methods.
 */
namespace CatProject
{    
    public interface IModel
    {
        void Start();
        void Update();
        void End();
    }

    public interface IView
    {
        void Start();
        void Update();
        void End();

    }

    public interface IController
    {
        void Start();
        void Update();
        void End();

    }
}
