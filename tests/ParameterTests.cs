/*
 * Checks how AppServerParameterCollection looks up and deletes parameters, and how
 * AppServerParameter conversions fall back when no usable value is set.
 */
using System;

using Xunit;

namespace AppServerLibrary.Tests
{
    public class ParameterTests
    {
        [Fact]
        public void collectionFindsNamesIgnoringCaseInOrderOfCreation()
        {
            AppServerParameterCollection parameters = new AppServerParameterCollection();
            AppServerParameter id = parameters.createParameter("Id", AppServerParameterDataType.Integer, AppServerParameterType.Input);
            AppServerParameter name = parameters.createParameter("Name", AppServerParameterDataType.Character, AppServerParameterType.Output);

            Assert.Same(id, parameters["ID"]);
            Assert.Same(name, parameters[1]);
            Assert.Equal(2, parameters.count);
            // A name that differs only by case counts as a duplicate and throws; deleting an
            // unknown name throws too.
            Assert.Throws<Exception>(() => parameters.createParameter("NAME", AppServerParameterDataType.Character, AppServerParameterType.Input));
            Assert.Throws<Exception>(() => parameters.deleteParam("unknown"));

            parameters.deleteParam("id");
            // Deleting shifts later parameters down, so Name moves from index 1 to index 0.
            Assert.Same(name, parameters[0]);
        }

        [Fact]
        public void conversionsFallBackWithoutThrowing()
        {
            AppServerParameter p = new AppServerParameter();
            // An unset value reads as 0, unparsable date text as DateTime.MinValue, and a value
            // that is not a table as null.
            Assert.Equal(0, p.asInt);

            p.paramValue = "no date";
            Assert.Equal(DateTime.MinValue, p.asDateTime);
            Assert.Null(p.asDataTable);
        }
    }
}
