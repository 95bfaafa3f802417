using System;
using System.Threading.Tasks;
using ProjectHermes.Common.Representations.Child;
using ProjectHermes.Common.Representations.Enums;

namespace ProjectHermes.Features.Children.Managers
{
    /// <summary>
    /// Single entry point for creating, editing and deleting children.
    /// </summary>
    public interface IChildManager
    {
        /// <summary>
        /// Creates the child's record and stores the child in the database.
        /// </summary>
        /// <param name="childName">The child name.</param>
        /// <param name="gender">The child gender.</param>
        /// <param name="dateOfBirth">The child's date of birth.</param>
        /// <param name="isPremature">Is the child premature.</param>
        /// <param name="imageUrl">The image url for the child.</param>
        /// <returns>The child object.</returns>
        Task<Child> CreateChild(string childName, Gender gender, DateTime dateOfBirth, bool isPremature,
            string imageUrl);
        
        /// <summary>
        /// Updates the child record and stores the child in the database.
        /// </summary>
        /// <param name="existingChild">The child to update.</param>
        /// <param name="name">The new child name.</param>
        /// <param name="gender">The new child gender.</param>
        /// <param name="dateOfBirth">The new child's date of birth.</param>
        /// <param name="isPremature">Is the child premature.</param>
        /// <param name="imageUrl">The image url for the child.</param>
        /// <returns>The task.</returns>
        Task UpdateChild(Child existingChild, string name, Gender gender, DateTime dateOfBirth, bool isPremature, string imageUrl);
        
        /// <summary>
        /// Deletes the provided child.
        /// </summary>
        /// <param name="child">The child to delete.</param>
        Task DeleteChild(Child child);
    }
}
