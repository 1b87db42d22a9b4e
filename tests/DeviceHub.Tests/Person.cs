using System;
using System.Collections.Generic;
using System.IO;

namespace DeviceHub.Tests
{
    /// <summary>The person at an in-process app: typed commands, and between them what the person does around the phone.</summary>
    internal sealed class Person : TextReader
    {
        private readonly Queue<object> _steps;

        public Person(IEnumerable<object> steps)
        {
            _steps = new Queue<object>(steps);
        }

        public override string ReadLine()
        {
            while (_steps.Count > 0)
            {
                var step = _steps.Dequeue();
                if (step is Action action)
                {
                    action();
                    continue;
                }
                return (string)step;
            }
            return null;
        }
    }
}
