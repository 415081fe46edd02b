ChatSuiteTimestamps = {}
