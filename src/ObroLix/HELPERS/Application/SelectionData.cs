/*
 * Carries the element unique id strings of one selection and turns one or many selections into
 * JSON with Json.NET.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ObroLix.HELPERS.Application
{
    public class SelectionData
    {
        public List<String> SelectedUniqueIdElementInfos { get; private set; }

        public SelectionData()
        {
            SelectedUniqueIdElementInfos = new List<string>( );
        }

        /// <summary>
        /// Keeps the passed list itself, so later changes made by the caller show up here.
        /// </summary>
        internal SelectionData( List<String> selectedUniqueIdElementInfos ) 
          : this( )
        {
            SelectedUniqueIdElementInfos = selectedUniqueIdElementInfos;
        }

        internal String SerializeOneToJSON()
        {
            return JsonConvert.SerializeObject(this);
        }

        internal static String SerializeManyToJSON( List<SelectionData> selectionDatas )
        {
            return JsonConvert.SerializeObject( selectionDatas );
        }

    }
}
