ChatSuite = {}
