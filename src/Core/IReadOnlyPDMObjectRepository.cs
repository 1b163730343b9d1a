using EVLAZA.PDMObjects;
using System;
using System.Collections.Generic;

namespace EVLAZA.Core
{
    /// <summary>
    /// Provides read only functionality to access the <see cref="PDMObjectRepository"/>.
    /// </summary>
    public interface IReadOnlyPDMObjectRepository
    {
        /// <summary>
        /// Gets objects of a specific type <typeparamref name="T"/>
        /// </summary>
        /// <typeparam name="T">Type of the objects to query.</typeparam>
        /// <returns>Collection of objects of type <typeparamref name="T"/> or empty collection.</returns>
        IReadOnlyList<T> GetObjectsOfType<T>() where T : PDMobjBaseClass;

        /// <summary>
        /// Gets all objects in <see cref="PDMObjectRepository"/>.
        /// </summary>
        /// <returns>Collection of objects of type <see cref="PDMobjBaseClass"/> or empty collection.</returns>
        IReadOnlyList<PDMobjBaseClass> GetAll();

        /// <summary>
        /// Gets an object by Identifier.
        /// </summary>
        /// <returns>Null or pdm object with the given ID.</returns>
        PDMobjBaseClass GetById(int id);

        /// <summary>
        /// Filters all objects in <see cref="PDMObjectRepository"/> by <see cref="PDMObjectType"/> <paramref name="type"/>.
        /// </summary>
        /// <param name="type">Business object type.</param>
        /// <returns>Collection of objects of type <see cref="PDMobjBaseClass"/> or empty collection.</returns>
        IReadOnlyList<PDMobjBaseClass> FilterByType(PDMObjectType type);

        /// <summary>
        /// Finds the Id which must be used to add a new user object to the repository.
        /// </summary>
        int GetNextUserObjectID();

        /// <summary>
        /// Raised after an object is added to the repository.
        /// </summary>
        event EventHandler<PDMObjectEventArgs> ObjectAdded;

        /// <summary>
        /// Raised after an object is removed from the repository.
        /// </summary>
        event EventHandler<PDMObjectEventArgs> ObjectRemoved;
    }
}
